/*
 * Keeps plugin jobs in order, keyed by exam Id so that each exam has at most one job; MoveToFirst
 * and MoveToLast reposition a job by removing it and inserting it again.
 */
using Cyrinor.database;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyrinor
{
    class JobCollection: System.Collections.ObjectModel.KeyedCollection<int, PluginJob>
    {
        public JobCollection() : base()
        { }

        /// <summary>
        /// The Id is cast to int; two jobs for the same exam share a key, and adding the second
        /// throws.
        /// </summary>
        protected override int GetKeyForItem(PluginJob item)
        {
            return (int) item.Exam.Id;
        }
        /// <summary>
        /// Removes by key, so whichever job holds this exam's Id is removed, not necessarily this
        /// instance.
        /// </summary>
        public new bool Remove(PluginJob item)
        {
            return base.Remove((int)item.Exam.Id);
        }
        public new bool Contains(PluginJob item)
        {
            return base.Contains(GetKeyForItem(item));
        }
        /// <summary>
        /// Removing first avoids a duplicate-key exception; Count is read after removal, so the job
        /// lands last.
        /// </summary>
        public void MoveToLast(PluginJob job)
        {
            if (this.Contains(job))
            {
                this.Remove(job);
            }
            base.Insert(this.Count, job);
        }
        public void MoveToFirst(PluginJob job)
        {
            if (this.Contains(job))
            {
                this.Remove(job);
            }
            base.Insert(0, job);
        }

        public List<IExam> ToList()
        {
            return this.Select(e => e.Exam).ToList<IExam>();
        }
    }
}
