/*
 * Stores and edits a PDF-style name tree built from COS dictionaries, keyed by strings compared
 * with String.CompareOrdinal. The root either carries a flat Names array of alternating key/value
 * entries, which Add, Remove and Find scan directly, or a Kids array, which they descend by each
 * node's Limits pair to reach a leaf. Add widens the Limits of every node on its insert path so
 * later lookups still reach the new key, while Remove leaves Limits as they were. Merge, Flatten,
 * Sort and Rebalance work on the root's Names array, so a tree is flattened and sorted before
 * Rebalance splits it back into leaves and intermediate nodes.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class PdfNameTree
    {
        /// <summary>
        /// Root node of the tree. Rebalance replaces it with a new dictionary, so a reference taken
        /// earlier from CosDictionary no longer points at the tree after that call.
        /// </summary>
        private PdfCosDictionary dictionary = null;

        #region Constructors

        internal PdfNameTree()
        {
            // A new tree is a root whose Kids hold one leaf with an empty Names array and a
            // two-entry Limits array, so Add takes the Kids branch and FindInsertPath has a leaf
            // to return.
            var nodeDictionary = new PdfCosDictionaryContainer();
            nodeDictionary[PdfNames.Names] = new PdfCosArray();
            nodeDictionary[PdfNames.Limits] = new PdfCosArray(new PdfCosObject[] { new PdfCosString(String.Empty), new PdfCosString(String.Empty) });

            var kidsArray = new PdfCosArray();
            kidsArray.Add(nodeDictionary);

            dictionary = new PdfCosDictionaryContainer();
            dictionary[PdfNames.Kids] = kidsArray;
        }

        internal PdfNameTree(PdfCosDictionary cosDictionary)
        {
            // The given dictionary is kept as the root, so every edit through this instance
            // changes it in place.
            this.dictionary = cosDictionary;
        }
        #endregion

        #region Properties
        
        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return dictionary;
            }
        }
        #endregion

        internal void Add(string key, PdfCosObject cosObject)
        {
            // A root with its own Names is treated as a single flat leaf; otherwise it is expected
            // to hold Kids.
            if (this.dictionary[PdfNames.Names] != null)
            {
                InsertPair(this.dictionary[PdfNames.Names] as PdfCosArray, key, cosObject);
            }
            else
            {
                var kidsArray = this.dictionary[PdfNames.Kids] as PdfCosArray;
                // The path runs from a top-level kid down to the leaf chosen for the key, and its
                // last element is the leaf that receives the pair.
                var stackElement = FindInsertPath(kidsArray, key);
                // Every node on the path gets its Limits widened to include the key, so
                // FindLookupPath can reach it later.
                ExtendLimits(stackElement, key);
                var nodeDictionary = stackElement[stackElement.Count - 1];
                var nodeNamesArray = nodeDictionary[PdfNames.Names] as PdfCosArray;
                // A leaf reached through Kids may have no Names yet, so an empty array is attached
                // before inserting.
                if (nodeNamesArray == null)
                {
                    nodeNamesArray = new PdfCosArray();
                    nodeDictionary[PdfNames.Names] = nodeNamesArray;
                }

                InsertPair(nodeNamesArray, key, cosObject);
            }
        }

        internal void Remove(string key)
        {
            if (this.dictionary[PdfNames.Names] != null)
            {
                RemovePair(this.dictionary[PdfNames.Names] as PdfCosArray, key);
            }
            else
            {
                var kidsArray = this.dictionary[PdfNames.Kids] as PdfCosArray;
                // The lookup path ends with null when some level has no kid whose Limits hold the
                // key, so the null check below means the key is not in the tree.
                var stackElement = FindLookupPath(kidsArray, key);
                var nodeDictionary = stackElement[stackElement.Count - 1];

                if (nodeDictionary != null)
                {
                    var nodeNamesArray = nodeDictionary[PdfNames.Names] as PdfCosArray;
                    // If the leaf has no matching key, RemovePair leaves the array unchanged, and
                    // the Limits of the nodes on the path are never narrowed.
                    RemovePair(nodeNamesArray, key);
                }
            }
        }

        internal PdfCosObject Find(string key)
        {
            // Stays null when the key is absent, and that null is what the caller gets back.
            PdfCosObject result = null;

            if (this.dictionary[PdfNames.Names] != null)
            {
                result = FindValue(this.dictionary[PdfNames.Names] as PdfCosArray, key);
            }
            else
            {
                var kidsArray = this.dictionary[PdfNames.Kids] as PdfCosArray;
                var stackElement = FindLookupPath(kidsArray, key);
                var nodeDictionary = stackElement[stackElement.Count - 1];
                // As in Remove, a null here means no node's Limits covered the key.
                if (nodeDictionary != null)
                {
                    var nodeNamesArray = nodeDictionary[PdfNames.Names] as PdfCosArray;
                    result = FindValue(nodeNamesArray, key);
                }
            }

            return (result);
        }

        internal void Merge(PdfNameTree otherTree)
        {
            // Merging only appends the other tree's top-level Names. It does not re-sort them or
            // remove duplicates, so Sort may be needed afterwards.
            var currentArray = this.dictionary[PdfNames.Names] as PdfCosArray;
            var addNamesArray = otherTree.CosDictionary[PdfNames.Names] as PdfCosArray;

            if (addNamesArray != null)
            {
                // Once Names is set on a root that had only Kids, Add, Remove and Find use that
                // array and no longer descend Kids.
                if (currentArray == null)
                {
                    this.dictionary[PdfNames.Names] = addNamesArray;
                }
                else
                {
                    currentArray.AddRange(addNamesArray);
                }
            }
        }

        private void InsertPair(PdfCosArray array, string key, PdfCosObject cosObject)
        {
            int j = 0;

            // Entries alternate key and value, and the j++ in the body plus the loop's own
            // increment step two per pass, so only keys are compared. Example: with ["b", v1, "d",
            // v2] and key "c", j = 0 compares "b", which is not greater, so j moves to 2. There
            // "d" is greater, so the pair goes in at 2, giving ["b", v1, "c", value, "d", v2]. An
            // equal key is not greater, so a duplicate lands after the existing one, and if no key
            // is greater the pair is appended.
            for (j = 0; j < array.Length; j++)
            {
                if (String.CompareOrdinal((array[j] as PdfCosString).Value, key) > 0)
                {
                    break;
                }
                j++;
            }

            // The key goes in at j first, then the value at j + 1, keeping each pair adjacent.
            array.Insert(j, new PdfCosString(key));
            array.Insert(j + 1, cosObject);
        }

        private void RemovePair(PdfCosArray array, string key)
        {
            // Steps two per pass like InsertPair and removes only the first pair whose key matches
            // exactly.
            for (int j = 0; j < array.Length; j++)
            {
                if (String.CompareOrdinal((array[j] as PdfCosString).Value, key) == 0)
                {
                    // The value at j + 1 is removed before the key at j, so index j still points
                    // at the key when the second removal runs.
                    array.RemoveAt(j + 1);
                    array.RemoveAt(j);
                    break;
                }
                j++;
            }
        }

        private PdfCosObject FindValue(PdfCosArray array, string key)
        {
            PdfCosObject result = null;

            // Returns the value of the first exact ordinal match, or null. Key order is not relied
            // on, so an unsorted array is still searched in full.
            for (int j = 0; j < array.Length; j += 2)
            {
                if (String.CompareOrdinal((array[j] as PdfCosString).Value, key) == 0)
                {
                    result = array[j + 1];
                    break;
                }
            }
            return (result);
        }

        private List<PdfCosDictionary> FindInsertPath(PdfCosArray array, string key)
        {
            List<PdfCosDictionary> outputMap = new List<PdfCosDictionary>();
            FindInsertPath(array, key, outputMap);
            return (outputMap);
        }

        private void FindInsertPath(PdfCosArray array, string key, List<PdfCosDictionary> path)
        {
            PdfCosDictionary resultDictionary = null;

            // Picks the first kid whose upper limit is at or above the key, or the last kid when
            // the key is above every upper limit. The chosen kid is added to the path, and the
            // search recurses into its Kids until a node without Kids is reached. Example: with
            // kids limited ["a","f"] and ["g","m"], key "h" skips the first kid and takes the
            // second, and key "z" also takes the second because it is last.
            for (int j = 0; j < array.Length; j++)
            {
                resultDictionary = null;

                var nodeDictionary = array[j] as PdfCosDictionary;
                var nodeLimits = nodeDictionary[PdfNames.Limits] as PdfCosArray;
                string minLimit = (nodeLimits[0] as PdfCosString).Value;
                string maxLimit = (nodeLimits[1] as PdfCosString).Value;
                if (String.CompareOrdinal(key, maxLimit) <= 0)
                {
                    resultDictionary = nodeDictionary;
                }
                else
                {
                    if (j == array.Length - 1)
                    {
                        resultDictionary = nodeDictionary;
                    }
                }

                if (resultDictionary != null) // found
                {
                    path.Add(resultDictionary);
                    var kidsArray = resultDictionary[PdfNames.Kids] as PdfCosArray;

                    if (kidsArray == null) // end-node found
                    {
                        break;
                    }

                    FindInsertPath(kidsArray, key, path);
                    // The break after recursing stops the scan, so one node is added per level.
                    break;
                }
            }
        }

        private void ExtendLimits(List<PdfCosDictionary> path, string key)
        {
            // Lowers Limits[0] or raises Limits[1] to the key for each node from the top-level kid
            // down to the leaf. A key already inside the range changes nothing. Example: Limits
            // ["c","k"] with key "a" become ["a","k"].
            for (int j = 0; j < path.Count; j++)
            {
                var nodeLimits = path[j][PdfNames.Limits] as PdfCosArray;
                var minLimit = (nodeLimits[0] as PdfCosString).Value;
                var maxLimit = (nodeLimits[1] as PdfCosString).Value;

                if (String.CompareOrdinal(key, minLimit) < 0)
                {
                    nodeLimits[0] = new PdfCosString(key);
                    nodeLimits.IsModified = true;
                }
                if (String.CompareOrdinal(key, maxLimit) > 0)
                {
                    nodeLimits[1] = new PdfCosString(key);
                    nodeLimits.IsModified = true;
                }
            }
        }

        private List<PdfCosDictionary> FindLookupPath(PdfCosArray array, string key)
        {
            var outputMap = new List<PdfCosDictionary>();
            FindLookupPath(array, key, outputMap);
            return (outputMap);
        }

        private void FindLookupPath(PdfCosArray array, string key, List<PdfCosDictionary> path)
        {
            // Unlike FindInsertPath, a kid is chosen only when the key lies within both of its
            // limits, inclusive. The first such kid is taken and descended into.
            var succeeded = false;
            for (int j = 0; j < array.Length; j++)
            {
                var nodeDictionary = array[j] as PdfCosDictionary;
                var nodeLimits = nodeDictionary[PdfNames.Limits] as PdfCosArray;
                string minLimit = (nodeLimits[0] as PdfCosString).Value;
                string maxLimit = (nodeLimits[1] as PdfCosString).Value;

                if (String.CompareOrdinal(key, minLimit) >= 0)
                {
                    if (String.CompareOrdinal(key, maxLimit) <= 0)
                    {
                        path.Add(nodeDictionary);
                        var kidsArray = nodeDictionary[PdfNames.Kids] as PdfCosArray;

                        if (kidsArray != null) // non-leaf
                        {
                            FindLookupPath(kidsArray, key, path);
                        }

                        succeeded = true;
                        break;
                    }
                }
            }

            // When no kid at this level covers the key, null is appended, so callers only test the
            // path's last element. A non-null last element is a node reached with no Kids.
            if (!succeeded)
            {
                path.Add(null);
            }
        }

        internal void Flatten()
        {
            // Gathers the pairs of the whole tree depth-first, with each node's own Names before
            // its Kids, and sets them as the root's Names. Kids stay in place, but Add, Remove and
            // Find use the root Names from then on.
            PdfCosArray resultNamesArray = new PdfCosArray();
            CollectNames(resultNamesArray, dictionary);
            dictionary[PdfNames.Names] = resultNamesArray;
        }

        private void CollectNames(PdfCosArray array, PdfCosDictionary dictionary)
        {
            var nodeNamesArray = dictionary[PdfNames.Names] as PdfCosArray;
            if (nodeNamesArray != null)
            {
                // Halving the length ignores an odd trailing entry.
                var numberOfEntries = nodeNamesArray.Length / 2;
                for (var j = 0; j < numberOfEntries; j++)
                {
                    var nameObject = nodeNamesArray[2 * j] as PdfCosString;
                    var dictObject = nodeNamesArray[2 * j + 1] as PdfCosDictionary;
                    // Only pairs whose key is a string and whose value is a dictionary are copied;
                    // any other pair is left out of the flattened array.
                    if (nameObject != null && dictObject != null)
                    {
                        array.Add(nameObject);
                        array.Add(dictObject);
                    }
                }
            }

            var kidsArray = dictionary[PdfNames.Kids] as PdfCosArray;
            if (kidsArray != null)
            {
                for (int j = 0; j < kidsArray.Length; j++)
                {
                    var nodeDictionary = kidsArray[j] as PdfCosDictionary;
                    CollectNames(array, nodeDictionary);
                }
            }
        }

        internal bool HasNames()
        {
            // True when the root's Names holds at least one entry. The root is expected to have
            // Names, as a flat tree or after Flatten does.
            return ((dictionary[PdfNames.Names] as PdfCosArray).Length > 0);
        }

        internal void Sort()
        {
            // Bubble sort over key positions 0, 2, 4 and so on, moving each value with its key;
            // passes repeat until one makes no swap. Example: ["c", x, "a", y] swaps at j = 2 into
            // ["a", y, "c", x], and a second pass finds nothing to swap. Equal keys are never
            // swapped, and only the root Names is sorted, so a tree held in Kids must be flattened
            // first.
            var nameObjectsArray = dictionary[PdfNames.Names] as PdfCosArray;

            var sorted = false;
            while (!sorted)
            {
                sorted = true;
                for (int j = 2; j < nameObjectsArray.Length; j += 2)
                {
                    string name1 = (nameObjectsArray[j - 2] as PdfCosString).Value;
                    string name2 = (nameObjectsArray[j] as PdfCosString).Value;
                    if (String.CompareOrdinal(name1, name2) > 0)
                    {
                        PdfCosObject obj = nameObjectsArray[j - 2];
                        nameObjectsArray[j - 2] = nameObjectsArray[j];
                        nameObjectsArray[j] = obj;

                        obj = nameObjectsArray[j - 1];
                        nameObjectsArray[j - 1] = nameObjectsArray[j + 1];
                        nameObjectsArray[j + 1] = obj;

                        sorted = false;
                    }
                }
            }
        }

        internal void Rebalance(int maxItemsPerNode)
        {
            // Builds a new tree from the root's Names, which must already be sorted, because each
            // node's Limits come from its first and last keys. maxItemsPerNode caps pairs per leaf
            // and kids per intermediate node. It must be positive: zero makes j % maxItemsPerNode
            // throw once a second pair is reached.
            var namesArray = this.dictionary[PdfNames.Names] as PdfCosArray;
            var namesArraySize = namesArray.Length / 2;

            var nodes = new List<PdfCosDictionaryContainer>();
            var newNodes = new List<PdfCosDictionaryContainer>();

            var nodeNamesArray = new PdfCosArray();
            var nodeDictionary = new PdfCosDictionaryContainer(new PdfCosObject[] { PdfNames.Names, nodeNamesArray });

            #region Leaf

            for (var j = 0; j < namesArraySize; j++)
            {
                // A new leaf starts every maxItemsPerNode pairs. The full leaf takes Limits from
                // its first key at index 0 and its last key at Length - 2. Example: 5 pairs with
                // maxItemsPerNode 2 give leaves of 2, 2 and 1 pairs.
                if (j != 0 && (j % maxItemsPerNode) == 0)
                {
                    nodeDictionary[PdfNames.Limits] = new PdfCosArray(new PdfCosObject[] { nodeNamesArray[0], nodeNamesArray[nodeNamesArray.Length - 2] });
                    nodes.Add(nodeDictionary);
                    nodeDictionary = null;

                    if (j < namesArraySize)
                    {
                        nodeNamesArray = new PdfCosArray();
                        nodeDictionary = new PdfCosDictionaryContainer(new PdfCosObject[] { PdfNames.Names, nodeNamesArray });
                    }
                }

                nodeNamesArray.Add(namesArray[2 * j]);
                nodeNamesArray.Add(namesArray[2 * j + 1]);
            }

            if (nodeDictionary != null)
            {
                // A lone leaf gets no Limits and becomes the root itself. With zero pairs, that
                // root is a leaf with an empty Names array.
                if (nodes.Count > 0)
                {
                    nodeDictionary[PdfNames.Limits] = new PdfCosArray(new PdfCosObject[] { nodeNamesArray[0], nodeNamesArray[nodeNamesArray.Length - 2] });
                }
                nodes.Add(nodeDictionary);
            }

            #endregion

            #region Non-leaf

            // Each pass groups the current level into parents of up to maxItemsPerNode kids, until
            // one node remains. Each parent's Limits run from its first kid's lower limit to its
            // last kid's upper limit. Continuing the example, 3 leaves become 2 parents and then 1
            // node, which becomes the root and keeps its Limits.
            while (nodes.Count > 1)
            {
                var kidsArray = new PdfCosArray();
                nodeDictionary = new PdfCosDictionaryContainer(new PdfCosObject[] { PdfNames.Kids, kidsArray });

                for (int j = 0;j < nodes.Count;j++)
                {
                    if (j != 0 && (j % maxItemsPerNode) == 0)
                    {
                        var minLimit = (((((kidsArray[0] as PdfCosDictionary)[PdfNames.Limits] as PdfCosArray)[0]) as PdfCosString));
                        var maxLimit = (((((kidsArray[kidsArray.Length - 1] as PdfCosDictionary)[PdfNames.Limits] as PdfCosArray)[1]) as PdfCosString));

                        nodeDictionary[PdfNames.Limits] = new PdfCosArray(new PdfCosObject[] { minLimit, maxLimit });
                        newNodes.Add(nodeDictionary);
                        nodeDictionary = null;

                        if (j < nodes.Count)
                        {
                            kidsArray = new PdfCosArray();
                            nodeDictionary = new PdfCosDictionaryContainer(new PdfCosObject[] { PdfNames.Kids, kidsArray });
                        }
                    }

                    kidsArray.Add(nodes[j]);
                }

                if (nodeDictionary != null)
                {
                    var minLimit = (((((kidsArray[0] as PdfCosDictionary)[PdfNames.Limits] as PdfCosArray)[0]) as PdfCosString));
                    var maxLimit = (((((kidsArray[kidsArray.Length - 1] as PdfCosDictionary)[PdfNames.Limits] as PdfCosArray)[1]) as PdfCosString));

                    nodeDictionary[PdfNames.Limits] = new PdfCosArray(new PdfCosObject[] { minLimit, maxLimit });
                    newNodes.Add(nodeDictionary);
                }

                // The finished level is the input of the next pass.
                nodes = newNodes;
                newNodes = new List<PdfCosDictionaryContainer>();
            }

            #endregion

            // The previous root is dropped from this tree, so callers must read CosDictionary
            // again to get the new root.
            this.dictionary = nodes[0];
        }
    }
}
