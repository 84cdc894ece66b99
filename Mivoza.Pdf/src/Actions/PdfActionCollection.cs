namespace Mivoza.Pdf.Actions
{
    #region Using directives

    using System.Collections.ObjectModel;

    #endregion Using directives

    /// <summary>Defines array of actions to be performed after the action represented by its action dictionary.</summary>
    /// <example><code source="..\Examples\cs\PdfActionCollectionExample.cs"/></example>
    public class PdfActionCollection : Collection<PdfAction>
    {
        /// <summary>
        /// Array shared with the owning action's Next entry, so edits here change the document.
        /// </summary>
        private Core.Cos.PdfCosArray cosActions;

        /// <summary>Initializes a new instance of the Actions.PdfActionCollection class.</summary>
        public PdfActionCollection()
        {
            this.cosActions = new Core.Cos.PdfCosArray();
        }

        /// <summary>Initializes a new instance of the Actions.PdfActionCollection class.</summary>
        /// <param name="cosActions">The cosactions.</param>
        internal PdfActionCollection(Core.Cos.PdfCosArray cosActions)
        {
            this.cosActions = cosActions;

            // Non-dictionary entries are skipped; actions are appended in order to the list.
            for (int i = 0; i < cosActions.Length; i++)
            {
                var cosAction = cosActions[i] as Core.Cos.PdfCosDictionary;

                if (cosAction != null)
                {
                    // CreateAction can return null for unknown types, so the list may hold null
                    // items.
                    PdfAction action = PdfAction.CreateAction(cosAction);

                    base.InsertItem(this.Count, action);
                }
            }
        }

        /// <summary>Gets the join resource.</summary>
        /// <value>The join resource.</value>
        internal Core.Cos.PdfCosArray CosArray
        {
            get { return this.cosActions; }
        }

        /// <summary>Inserts the item.</summary>
        /// <param name="index">The index.</param>
        /// <param name="newAction">The new action.</param>
        protected override void InsertItem(int index, PdfAction newAction)
        {
            base.InsertItem(index, newAction);

            // A dictionary that is already in the array is not inserted again, although the list
            // still gains the item.
            if (cosActions.IndexOf(newAction.CosAction) == -1)
            {
                cosActions.Insert(index, newAction.CosAction);
            }
        }

        /// <summary>Sets the item.</summary>
        /// <param name="index">The index.</param>
        /// <param name="action">The action.</param>
        protected override void SetItem(int index, PdfAction action)
        {
            PdfAction oldAction = this[index];

            base.SetItem(index, action);

            int cosIndex = oldAction != null ? cosActions.IndexOf(oldAction.CosAction) : -1;
            if (cosIndex != -1)
            {
                cosActions.Remove(oldAction.CosAction);
            }
            else
            {
                cosIndex = index < cosActions.Length ? index : cosActions.Length;
            }

            cosActions.Insert(cosIndex, action.CosAction);
        }

        /// <summary>Removes the item.</summary>
        /// <param name="index">The index.</param>
        protected override void RemoveItem(int index)
        {
            // The item is captured before the base removal so its dictionary can still be found.
            PdfAction action = this[index];

            base.RemoveItem(index);

            // Null items, from unknown action types, have no dictionary to remove.
            if (action != null)
            {
                // Removes by object identity rather than by index, because the positions may
                // differ.
                cosActions.Remove(action.CosAction);
            }
        }

        /// <summary>Clears the items.</summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            // Empties the shared array, which leaves the owning action's Next entry as an empty
            // array.
            cosActions.Clear();
        }
    }
}
