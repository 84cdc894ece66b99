/*
 * Base for every XML-mapped part of the exam. Each subclass supplies ToXElementContent. The two
 * recursive methods walk the object tree by reflection over public properties, descending only
 * into values that are themselves Model instances.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using System.Reflection;

namespace Cyrinor.ECGXmlLibrary
{
    public abstract class Model
    {
        protected bool Loaded { get; set; }

        /// <summary>
        /// Marks this object and, recursively, all its child models as loaded.
        /// </summary>
        internal virtual void RecursiveSetLoaded()
        {
            Loaded = true;

            // GetProperties returns public properties only, so the protected Loaded flag is
            // skipped; values such as lists of models are not Model and are not entered.
            foreach (var property in GetType().GetProperties())
            {
                var child = property.GetValue(this, null) as Model;
                if (child != null)
                {
                    child.RecursiveSetLoaded();
                }
            }
        }

        internal abstract List<object> ToXElementContent();

        internal virtual void RecursiveValidate()
        {
            var results = new List<ValidationResult>();
            var context = new ValidationContext(this, serviceProvider: null, items: null);
            // Passing true checks every validation attribute, not just Required. The parent is
            // checked before its children, so the first failing level throws and deeper models go
            // unchecked.
            if (!Validator.TryValidateObject(this, context, results, true))
            {
                var msg = "";
                foreach (var result in results)
                {
                    if (msg != "")
                    {
                        msg += " ,";
                    }
                    msg += result;
                }
                throw new ValidationException($"Validation failed on class {GetType().ToString()} results: {msg}");
            }

            foreach (var property in GetType().GetProperties())
            {
                var child = property.GetValue(this, null) as Model;
                if (child != null)
                {
                    child.RecursiveValidate();
                }
            }
        }

    }
}
