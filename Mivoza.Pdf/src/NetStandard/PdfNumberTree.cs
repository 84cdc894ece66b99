/*
 * Stores and edits a PDF-style number tree of COS dictionaries keyed by integers, laid out like
 * the name tree. The root holds either a flat Nums array of alternating key/value entries, or Kids
 * that are descended by each node's numeric Limits. Add follows FindInsertPath to a leaf, widening
 * Limits on the way, then inserts the pair in key order. Remove and Find follow FindPath, which
 * ends in null when no node covers the key. Limits are changed by setting the Value of the
 * existing number objects rather than replacing them.
 */
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
namespace Mivoza.Pdf.NetStandard
{
	// Represents a number tree.
    internal class PdfNumberTree
    {
		private PdfCosDictionary dictionary;
		// Initializes a new instance of the class with an empty number tree.
		internal PdfNumberTree()
        {
			// The leaf's Limits start at 0 and 0, so the first Add only widens that range. Adding
			// key 5 leaves the low limit alone (5 is not below 0) and raises the high one, giving
			// [0, 5].
			PdfCosDictionaryContainer SecondaryDict = new PdfCosDictionaryContainer();
			SecondaryDict[PdfNames.Nums] = new PdfCosArray();
			PdfCosArray MsgArray = new PdfCosArray();
			MsgArray.Add(new PdfCosNumber(0));
			MsgArray.Add(new PdfCosNumber(0));
			SecondaryDict[PdfNames.Limits] = MsgArray;

			PdfCosArray MsgArrays = new PdfCosArray();
			MsgArrays.Add(SecondaryDict);
			this.dictionary = new PdfCosDictionaryContainer();
			this.dictionary[PdfNames.Kids] = MsgArrays;
		}
		// Initializes a new instance of the class from an existing number tree.
		internal PdfNumberTree(PdfCosDictionary dictionary)
        {
			// The given dictionary is used as the root, so edits change it in place.
			this.dictionary = dictionary;
		}
		// Gets the root dictionary of the number tree.
		internal PdfCosDictionary RootDictionary
        {
			get
            {
				return this.dictionary;
			}
		}

		// Adds an entry to the number tree.
		internal void Add(int key, PdfCosObject value)
        {
			// A root with its own Nums is searched as one flat leaf; otherwise Kids is expected.
			if (this.dictionary[PdfNames.Nums] != null)
            {
				InsertEntry(this.dictionary[PdfNames.Nums] as PdfCosArray, key, value);
			}
			else
            {
				PdfCosArray MsgArray = this.dictionary[PdfNames.Kids] as PdfCosArray;
				List<PdfCosDictionary> indexArray = FindInsertPath(MsgArray, key);
				// Limits along the path are widened before the leaf at its end receives the entry,
				// and a leaf without Nums gets an empty array first.
				UpdateLimits(indexArray, key);
				PdfCosDictionary SecondaryDict = indexArray[indexArray.Count - 1];
				PdfCosArray newNodeParentArray = SecondaryDict[PdfNames.Nums] as PdfCosArray;
				if (newNodeParentArray == null)
                {
					newNodeParentArray = new PdfCosArray();
					SecondaryDict[PdfNames.Nums] = newNodeParentArray;
				}
				InsertEntry(newNodeParentArray, key, value);
			}
		}
		// Deletes an entry from the tree.
		internal void Remove(int key)
        {
			if (this.dictionary[PdfNames.Nums] != null)
            {
				RemoveEntry(this.dictionary[PdfNames.Nums] as PdfCosArray, key);
			}
			else
            {
				PdfCosArray MsgArray = this.dictionary[PdfNames.Kids] as PdfCosArray;
				List<PdfCosDictionary> indexArray = FindPath(MsgArray, key);
				PdfCosDictionary SecondaryDict = indexArray[indexArray.Count - 1];
				// A null last path entry means no node's Limits covered the key, so nothing is
				// removed. Limits are never narrowed after a removal.
				if (SecondaryDict != null)
                {
					PdfCosArray MsgArrays = SecondaryDict[PdfNames.Nums] as PdfCosArray;
					RemoveEntry(MsgArrays, key);
				}
			}
		}
		// Gets the value stored for a key.
		internal PdfCosObject Find(int key)
        {
			PdfCosObject code = null;
			// Stays null when the key is absent.
			if (this.dictionary[PdfNames.Nums] != null)
            {
				code = FindEntry(this.dictionary[PdfNames.Nums] as PdfCosArray, key);
			}
			else
            {
				PdfCosArray MsgArray = this.dictionary[PdfNames.Kids] as PdfCosArray;
				List<PdfCosDictionary> indexArray = FindPath(MsgArray, key);
				PdfCosDictionary SecondaryDict = indexArray[indexArray.Count - 1];
				if (SecondaryDict != null)
                {
					PdfCosArray MsgArrays = SecondaryDict[PdfNames.Nums] as PdfCosArray;
					code = FindEntry(MsgArrays, key);
				}
			}
			return code;
		}
		// Inserts a key/value pair keeping the keys sorted.
		private void InsertEntry(PdfCosArray nums, int key, PdfCosObject value)
        {
			int index = 0;
			// Visits keys only, at even indexes, and stops at the first key greater than the new
			// one, so equal keys end up after existing ones. Example: [1, a, 4, b] with key 3
			// stops at index 2, giving [1, a, 3, value, 4, b].
			for (index = 0; index < nums.Length; index = index + 2)
            {
				if ((nums[index] as PdfCosNumber).Value > key) break;
			}
			nums.Insert(index, new PdfCosNumber(key));
			nums.Insert(index + 1, value);
		}
		// Removes a key/value pair.
		private void RemoveEntry(PdfCosArray nums, int key)
        {
			int index = 0;
			for (index = 0; index < nums.Length; index = index + 2)
            {
				if ((nums[index] as PdfCosNumber).Value == key)
                {
					// The value is removed before the key so the index still points at the key,
					// and only the first match is removed.
					nums.RemoveAt(index + 1);
					nums.RemoveAt(index);
					break;
				}
			}
		}
		// Searches the value for a key.
		private PdfCosObject FindEntry(PdfCosArray nums, int key)
        {
			PdfCosObject code = null;
			// The linear scan does not depend on key order.
			for (int index = 0; index < nums.Length; index = index + 2)
            {
				if ((nums[index] as PdfCosNumber).Value == key)
                {
					code = nums[index + 1];
					break;
				}
			}
			return code;
		}
		// Searches the path of nodes where a key is inserted.
		private List<PdfCosDictionary> FindInsertPath(PdfCosArray kids, int key)
        {
			List<PdfCosDictionary> indexArray = new List<PdfCosDictionary>();
			FindInsertPath(kids, key, indexArray);
			return indexArray;
		}
		// Searches the path of nodes where a key is inserted.
		private void FindInsertPath(PdfCosArray kidsArray, int key, List<PdfCosDictionary> path)
        {
			PdfCosDictionary SecondaryDict = null;
			for (int index = 0; index < kidsArray.Length; index++)
            {
				SecondaryDict = null;
				PdfCosDictionary newNodeParentDictionary = kidsArray[index] as PdfCosDictionary;
				PdfCosArray hiLimits = newNodeParentDictionary[PdfNames.Limits] as PdfCosArray;
				double hLowLimit = (hiLimits[0] as PdfCosNumber).Value;
				int hHighLimit = (int)(hiLimits[1] as PdfCosNumber).Value;
				// The first kid whose upper limit is at or above the key is chosen, or the last
				// kid when the key is above all of them. The search then descends into its Kids
				// until it reaches a node without Kids.
				if (key <= hHighLimit)
                {
					SecondaryDict = newNodeParentDictionary;
				}
				else if (index == kidsArray.Length - 1)
                {
					SecondaryDict = newNodeParentDictionary;
				}
				if (SecondaryDict != null)
                {
					path.Add(SecondaryDict);
					PdfCosArray kids = SecondaryDict[PdfNames.Kids] as PdfCosArray;
					if (kids == null)
                    {
						break;
					}
					else
                    {
						FindInsertPath(kids, key, path);
						break;
					}
				}
			}
		}
		// Extends the limits of the nodes on the path to include the key.
		private void UpdateLimits(List<PdfCosDictionary> path, int key)
        {
			for (int index = 0; index < path.Count; index++)
            {
				PdfCosArray hiLimits = path[index][PdfNames.Limits] as PdfCosArray;
				int hLowLimit = (int)(hiLimits[0] as PdfCosNumber).Value;
				int hHighLimit = (int)(hiLimits[1] as PdfCosNumber).Value;
				// Limits are read as int, and a key below the range lowers the first limit while a
				// key above it raises the second. Example: [3, 9] with key 12 becomes [3, 12].
				if (key < hLowLimit)
                {
					(hiLimits[0] as PdfCosNumber).Value = key;
					hiLimits.IsModified = true;
				}
				if (key > hHighLimit)
                {
					(hiLimits[1] as PdfCosNumber).Value = key;
					hiLimits.IsModified = true;
				}
			}
		}
		// Searches the path of nodes whose limits contain the key.
		private List<PdfCosDictionary> FindPath(PdfCosArray kids, int key)
        {
			List<PdfCosDictionary> indexArray = new List<PdfCosDictionary>();
			FindPath(kids, key, indexArray);
			return indexArray;
		}
		// Searches the path of nodes whose limits contain the key.
		private void FindPath(PdfCosArray kidsArray, int key, List<PdfCosDictionary> path)
        {
			bool found = false;
			for (int index = 0; index < kidsArray.Length; index++)
            {
				PdfCosDictionary newNodeParentDictionary = kidsArray[index] as PdfCosDictionary;
				PdfCosArray hiLimits = newNodeParentDictionary[PdfNames.Limits] as PdfCosArray;
				int hLowLimit = (int)(hiLimits[0] as PdfCosNumber).Value;
				int hHighLimit = (int)(hiLimits[1] as PdfCosNumber).Value;
				// Only a kid whose limits include the key, inclusive at both ends, is followed.
				if (key >= hLowLimit)
                {
					if (key <= hHighLimit)
                    {
						path.Add(newNodeParentDictionary);
						PdfCosArray kids = newNodeParentDictionary[PdfNames.Kids] as PdfCosArray;
						if (kids != null)
                        {
							FindPath(kids, key, path);
						}
						found = true;
						break;
					}
				}
			}
			// If no kid at this level covers the key, null is appended, so callers test only the
			// last path entry.
			if (!found)
            {
				path.Add(null);
			}
		}
	}
}
