using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using BRANELOR.ProfileFile;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// Represents a user defined group/list of elements. This class is based
    /// on the keyword construct in AQWA
    /// </summary>
    public class SetDef : SetBase
    {
        /// <summary>
        /// Creates instance of SetDef
        /// </summary>
        /// <param name="setName">Name of the set</param>
        public SetDef(string setName)
        {
            // Setting SetName through the property also fills the cleaned name used by SameName.
            SetName = setName;
            _setItems = new ObservableCollection<SetItem>();
            // Any change to the item list clears the element cache, so replacements made while
            // resolving are picked up.
            _setItems.CollectionChanged += OnSetItemsChanged;
        }

        /// <summary>
        /// List of set items (e.g. individual elements or another setdef)
        /// </summary>
        private ObservableCollection<SetItem> _setItems;

        // cache of elements for the given set
        private HashSet<int> _itemsCache;

        /// <summary>
        /// Gets non-repeating list of set elements (positive values) or elements (negative values)
        /// </summary>
        public IEnumerable<int> Elements
        {
            get
            {
                // A fresh seen-set per call; names are compared ignoring case, so A and a count as
                // the same set during recursion.
                HashSet<string> seenSets = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                return GetElements(seenSets);
            }
        }

        /// <summary>
        /// Gets true if set definition has a subset which has not been resolved.
        /// </summary>
        public bool HasUnresolvedSubSets
        {
            get { return _setItems.FirstOrDefault(a => a is UnresolvedSubset) != null; }
        }

        /// <summary>
        /// Gets true if set definition has subitems with labels.
        /// </summary>
        public bool HasSubItemsWithLabels
        {
            get { return _setItems.FirstOrDefault(a => a is LabeledSetItem) != null; }
        }

        /// <summary>
        /// Gets list of unresolved sub sets in the setdef
        /// </summary>
        public List<string> UnresolvedSubSets
        {
            get { return _setItems.OfType<UnresolvedSubset>().Select(a => a.SetName).ToList(); }
        }

        /// <summary>
        /// Gets list of element labels.
        /// </summary>
        public List<string> ElementLabels
        {
            get
            {
                List<string> labels = new List<string>();
                foreach (SetItem setItem in _setItems)
                {
                    if (setItem is LabeledSetItem)
                        labels.AddRange(((LabeledSetItem) setItem).Labels);
                }
                return labels;
            }
        }

        #region private methods

        #region setitem manipulation

        /// <summary>
        /// Adds a new set item
        /// </summary>
        /// <param name="setItem">Item to add to the list of items</param>
        private void AddSetItem(SetItem setItem)
        {
            _setItems.Add(setItem);
        }

        /// <summary>
        /// Resolves label to element mapping.
        /// </summary>
        /// <remarks>Subsets which are currently unresolved are not resolved (a target iteration is possible)</remarks>
        /// <param name="elementLabels"></param>
        /// <returns>Returns true if all labels are resolved.</returns>
        private bool ResolveLabels(IDictionary<string, int> elementLabels)
        {
            bool isSuccess = true;

            for (int setItemIndex = 0; setItemIndex < _setItems.Count; setItemIndex++)
            {
                if (_setItems[setItemIndex] is LabeledSetItem)
                {
                    // A null result means some label had no match; the labeled item is then left
                    // in place so a later pass can retry.
                    SetItem newSetItem = ((LabeledSetItem) _setItems[setItemIndex]).ToResolvedSetItem(elementLabels);

                    if (newSetItem != null)
                        _setItems[setItemIndex] = newSetItem;
                    else
                        isSuccess = false;
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Attempt to resolve unresolved sub sets with the correct matching name.
        /// </summary>
        /// <remarks>This function also checks the SetDef's subsets
        /// to ensure that they have all been resolved..</remarks>
        /// <param name="setDefList"></param>
        /// <returns></returns>
        private bool ResolveSubSets(IEnumerable<SetDef> setDefList)
        {
            bool isSuccess = true;
            for (int setItemIndex = 0; setItemIndex < _setItems.Count; setItemIndex++)
            {
                if (_setItems[setItemIndex] is UnresolvedSubset)
                {
                    UnresolvedSubset udef = _setItems[setItemIndex] as UnresolvedSubset;

                    // Subset matching uses cleaned names, so the reference is found regardless of
                    // case or surrounding blanks.
                    SetDef udefInList = setDefList.FirstOrDefault(v => v.SameName(udef));

                    if (udefInList != null)
                        _setItems[setItemIndex] = udefInList;
                    else
                        isSuccess = false;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Caches the items given
        /// </summary>
        /// <param name="items"></param>
        private void CacheItems(IEnumerable<int> items)
        {
            _itemsCache = new HashSet<int>(items);
        }

        /// <summary>
        /// Resets the cache
        /// </summary>
        private void ResetCache()
        {
            _itemsCache = null;
        }

        #endregion



        #endregion

        /// <summary>
        /// Gets list of elements or elements sets as denoted by negative int values
        /// </summary>
        /// <param name="seenSets">List of sets already seen. Used to prevent
        /// infinite recursion</param>
        /// <returns></returns>
        public override HashSet<int> GetElements(HashSet<string> seenSets)
        {
            //if current set has been seen, then return empty list (prevent 
            //infinite recursion
            if (seenSets.Contains(SetName))
                return new HashSet<int>();
            
            // A cycle back to this set is caught by the check above, so a cached result can be
            // returned before the name is marked seen.
            if (_itemsCache != null)
                return _itemsCache;

            //append current set name to seen list
            seenSets.Add(SetName);

            HashSet<int> @out = new HashSet<int>();
            foreach (SetItem setItem in _setItems)
            {
                // A subset already seen on this path contributes nothing, which breaks reference
                // cycles between sets.
                HashSet<int> orderedSetItems = setItem.GetElements(seenSets);

                if (orderedSetItems != null)
                {
                    foreach (int setItem1 in orderedSetItems)
                    {
                        if (!@out.Contains(setItem1))
                            @out.Add(setItem1);
                    }
                }
            }

            // The set leaves the current path once its items are gathered, so sibling subsets can
            // still reach sets they share.
            seenSets.Remove(SetName);

            // The cached result reflects the seen-sets of this call; a set reached inside a cycle
            // may cache a partial result.
            CacheItems(@out);

            return @out;
        }

        /// <summary>
        /// Adds a new element number to the set. The element number can also be a negative number
        /// representing a set.
        /// </summary>
        /// <param name="Element">Element Number or negative number representing a set</param>
        public void Add(int Element)
        {
            AddSetItem(new SetElement(Element));
        }

        /// <summary>
        /// Adds a new element number or element set.
        /// </summary>
        /// <param name="ElementOrSubset">
        /// An element number or a user defined element set
        /// </param>
        public void Add(string ElementOrSubset)
        {
            //check if it is a number
            int tempElemNum;

            // Plain integers, including negative ones, become single elements; only non-numeric
            // text is checked for brackets.
            if (int.TryParse(ElementOrSubset, out tempElemNum))
            {
                Add(tempElemNum);
                return;
            }

            if (IsBracketedString(ElementOrSubset))
            {
                AddElemLabel(ElementOrSubset);
            }
            else
            {
                // Any other text is treated as the name of another set, to be matched later by
                // ResolveSetDefinitions.
                AddUnresolved(ElementOrSubset);    
            }
        }

        /// <summary>
        /// Adds a new element element-number range with an increment of 1. A standard keyword syntax
        /// of Element,300,700 would generate all the elements from 300 to 700 inclusive
        /// </summary>
        /// <param name="StartElem">Starting element number or negative number representing
        /// a user defined element set</param>
        /// <param name="EndElem">Ending element number or negative number representing
        /// a user defined element set</param>
        public void Add(string StartElem, string EndElem)
        {
            Add(StartElem, EndElem, "1");
        }

        /// <summary>
        /// Adds a new element element-number range with a specific increment. A standard keyword syntax
        /// of Element,300,700,10 would generate all the elements from 300,310(=300+10), 320,330 ,...690 , 700 inclusive
        /// </summary>
        /// <param name="StartElem">Starting element number or negative number representing
        /// a user defined element set</param>
        /// <param name="EndElem">Ending element number or negative number representing
        /// a user defined element set</param>
        /// <param name="ElemIncr">
        /// </param>
        public void Add(string StartElem, string EndElem, string ElemIncr)
        {
            //Attempt to parse the increment
            int elemIncrNum = 1;
            // Blank increment means 1; an increment that does not parse makes the whole call add
            // nothing.
            if (!string.IsNullOrWhiteSpace(ElemIncr))
            {
                if (!int.TryParse(ElemIncr, out elemIncrNum))
                    return;
                
            }

            bool start_bracketed_string = IsBracketedString(StartElem);
            bool end_bracketed_string = IsBracketedString(EndElem);

            // Bracketed ends are labels; when a mix is given the numeric side must parse as int or
            // nothing is added.
            if (start_bracketed_string && end_bracketed_string)
            {
                AddLabelRange(StartElem, EndElem, elemIncrNum);
            }
            else if (start_bracketed_string)
            {
                //attempt to parse an int from the end element
                int tempEnd;
                if (int.TryParse(EndElem, out tempEnd))
                {
                    AddStartLabelOnly(StartElem, tempEnd, elemIncrNum);
                }
            }
            else if (end_bracketed_string)
            {
                int tempStart;
                if (int.TryParse(StartElem, out tempStart))
                {
                    AddEndLabelOnly(tempStart, EndElem, elemIncrNum);
                }
            }
            else
            {
                int tempStart;
                if (int.TryParse(StartElem, out tempStart))
                {
                    int tempEnd;
                    if (int.TryParse(EndElem, out tempEnd))
                    {
                        Add(tempStart, tempEnd, elemIncrNum);
                    }
                }
            }
        }

        /// <summary>
        /// Adds range of elements with an increment of 1. A standard keyword syntax
        /// of Element,300,700 would generate all the elements from 300 to 700 inclusive
        /// </summary>
        /// <param name="StartElem">Starting element number</param>
        /// <param name="EndElem">Ending element number</param>
        public void Add(int StartElem, int EndElem)
        {
            Add(StartElem, EndElem, 1);
        }

        /// <summary>
        /// Adds a new element element-number range with a specific increment. A standard keyword syntax
        /// of Element,300,700,10 would generate all the elements from 300,310(=300+10), 320,330 ,...690 , 700 inclusive
        /// </summary>
        /// <param name="StartElem">Starting element number</param>
        /// <param name="EndElem">Ending element number</param>
        /// <param name="ElemIncr">Increment for going from start to end (>0) </param>
        public void Add(int StartElem, int EndElem, int ElemIncr)
        {
            AddSetItem(new GenElements(StartElem, EndElem, ElemIncr));
        }

        /// <summary>
        /// Adds a new element label
        /// </summary>
        /// <param name="label"></param>
        private void AddElemLabel(string label)
        {
            AddSetItem(new ElementLabel(label));
        }

        /// <summary>
        /// Adds an unresolved subset
        /// </summary>
        /// <param name="name"></param>
        private void AddUnresolved(string name)
        {
            AddSetItem(new UnresolvedSubset(name));
        }

        /// <summary>
        /// Adds a new labeled element element-number range with a specific increment. 
        /// A standard keyword syntax of ELED,[SleeveA],[End_Of_SleeveA],1
        /// would generate all the elements with labels between SleeveA and End_Of_SleeveA.
        /// </summary>
        /// <param name="StartElem">Starting element label</param>
        /// <param name="EndElem">Ending element label</param>
        /// <param name="ElemIncr">Increment for going from start to end (>0) </param>
        private void AddLabelRange(string StartElem, string EndElem, int ElemIncr)
        {
            AddSetItem(new GenLabeledElements(StartElem, EndElem, ElemIncr));
        }

        /// <summary>
        /// Adds a new element element-number range with a specific increment. A standard keyword syntax
        /// of Element,300,SleeveA,10 would generate all the elements from 300 to the element labeled SleeveA incrementing by 10.
        /// </summary>
        /// <param name="StartElem">Starting Element Num</param>
        /// <param name="EndElem">Ending element label</param>
        /// <param name="ElemIncr">Increment</param>
        private void AddEndLabelOnly(int StartElem, string EndElem, int ElemIncr)
        {
            AddSetItem(new GenLabeledElements(StartElem, EndElem, ElemIncr));
        }

        /// <summary>
        /// Adds a new element element-number range with a specific increment. A standard keyword syntax
        /// of Element,[elemlabel],300,10 would generate all the elements from the element labled elemlabel
        /// to 300 with an increment of 10.
        /// </summary>
        /// <param name="StartElem">Starting element label</param>
        /// <param name="EndElem">Ending element number</param>
        /// <param name="ElemIncr">
        /// </param>
        private void AddStartLabelOnly(string StartElem, int EndElem, int ElemIncr)
        {
            AddSetItem(new GenLabeledElements(StartElem, EndElem, ElemIncr));
        }


        /// <summary>
        /// Resolves all the set definitions. Given a list of set definitions and
        /// element labels, it will resolve all referenced set definitions and
        /// element labels.
        /// </summary>
        /// <remarks>
        /// Note that the element labels dictionary must have keys in ascending
        /// order by value.
        /// </remarks>
        /// <param name="setDefs"></param>
        /// <param name="elementLabels"></param>
        /// <returns>returns true if all elements and sets are found</returns>
        public static bool ResolveSetDefinitions(IEnumerable<SetDef> setDefs, IDictionary<string, int> elementLabels)
        {
            bool isSuccess = true;

            // Labels and subsets are resolved set by set; a failure in one set is recorded but
            // does not stop the rest.
            foreach (SetDef setDef in setDefs)
            {
                //resolve labels defined by individual sets
                if (!setDef.ResolveLabels(elementLabels))
                    isSuccess = false;

                //resolve unresolved subsets
                if (!setDef.ResolveSubSets(setDefs))
                    isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// Event handler when set items change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnSetItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ResetCache();
        }

        #region keyword conversion

        /// <summary>
        /// Checks if a string is bracketed (i.e., wrapped with [ and ])
        /// </summary>
        /// <param name="StartElem"></param>
        /// <returns></returns>
        private bool IsBracketedString(string StartElem)
        {
            string tempStr = StartElem.Trim();
            
            // Label delimiters come from QAFile; surrounding whitespace is ignored. Throws on null
            // input.
            return (tempStr.StartsWith(QAFile.LabelOpen)
                    && tempStr.EndsWith(QAFile.LabelClose));
        }

        /// <summary>
        /// True when this set bears the given name (case insensitive).
        /// </summary>
        public bool DoesSetMatch(string setName)
        {
            return SameName(setName);
        }

        /// <summary>
        /// Returns true if setItemName is contained in the definition of
        /// the given setItem.
        /// </summary>
        /// <param name="setName"></param>
        /// <returns></returns>
        public bool HasSubSet(string setName, HashSet<string> seenSets = null)
        {
            // Only the top-level call creates the seen-set, and that call skips the seen check for
            // itself.
            if (seenSets == null)
                seenSets = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            else if (seenSets.Contains(SetName))
                return false;

            seenSets.Add(this.SetName);

            foreach (SetItem setItem in _setItems)
            {
                if (setItem is UnresolvedSubset)
                {
                    if ((setItem as UnresolvedSubset).SameName(setName))
                        return true;
                }
                else if (setItem is SetDef)
                {
                    SetDef setDef = setItem as SetDef;
                    if (setDef.SameName(setName))
                        return true;
                    else if (setDef.HasSubSet(setName, seenSets))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts the set definition to a keyword type string
        /// </summary>
        /// <returns>keyword list</returns>
        public List<string> ToKeywordText()
        {
            // Writes the items back as one SETDEF header plus one Element line per item or range,
            // dropping element numbers already written.
            List<string> outList = new List<string>();

            HashSet<int> outElements = new HashSet<int>();

            outList.Add(string.Format("SETDEF {0},", this.SetName));

            foreach (SetItem setItem in _setItems)
            {
                if (setItem is SetElement)
                {
                    SetElement setElem = setItem as SetElement;
                    int elemNum = setElem.Element;

                    //check if it is already contained in the list
                    if (!outElements.Contains(elemNum))
                    {
                        outList.Add(string.Format("Element,{0}", setElem.Element));

                        outElements.Add(elemNum);
                    }
                }

                else if (setItem is GenElements)
                {
                    GenElements genElem = setItem as GenElements;

                    int startElement = genElem.StartElement;
                    int endElement = genElem.EndElement;
                    int increment = genElem.Increment;

                    int currentElement = startElement;

                    List<int> elementList = new List<int>();

                    // Expands the range so that numbers already written are removed; the remainder
                    // is then packed back into ranges. For 300,700,10 this gives 41 numbers. The
                    // loop assumes a positive increment.
                    while (currentElement <= endElement)
                    {
                        if (!outElements.Contains(currentElement))
                        {
                            elementList.Add(currentElement);
                            outElements.Add(currentElement);
                        }
                        currentElement += increment;
                    }

                    int elementsOutput = 0;
                    while (elementsOutput < elementList.Count)
                    {
                        int startElementToOutput, endElementToOutput, incrementToOutput, numForGenKeyword;

                        // At least three elements must form one arithmetic run to use the range
                        // form; shorter leftovers are written singly.
                        bool isFound = FindGenSequence(elementList, elementsOutput, 3,
                            out startElementToOutput, out endElementToOutput, out incrementToOutput,
                            out numForGenKeyword);

                        if (isFound)
                        {
                            outList.Add(string.Format("Element,{0},{1},{2}", startElementToOutput,
                                endElementToOutput, incrementToOutput));

                            elementsOutput += numForGenKeyword;
                        }
                        else
                        {
                            outList.Add(string.Format("Element,{0}", elementList[elementsOutput]));
                            elementsOutput++;
                        }
                    }
                }

                else if (setItem is SetDef)
                {
                    SetDef setDef = setItem as SetDef;
                    outList.Add(string.Format("Element,{0}", setDef.SetName));
                }
                else if (setItem is ElementLabel)
                {
                    ElementLabel labeledElement = setItem as ElementLabel;
                    outList.Add(string.Format("Element,{0}", labeledElement.Labels[0]));
                }
                else if (setItem is GenLabeledElements)
                {
                    GenLabeledElements labeledRange = setItem as GenLabeledElements;
                    // An increment of 1 is left out, matching the two-value range syntax.
                    if (labeledRange.GenIncr == 1)
                        outList.Add(string.Format("Element,{0},{1}", labeledRange.GenStartString,
                                                  labeledRange.GenEndString));
                    else
                        outList.Add(string.Format("Element,{0},{1},{2}", labeledRange.GenStartString,
                                                   labeledRange.GenEndString,
                                                   labeledRange.GenIncr));
                }
                else if(setItem is UnresolvedSubset)
                {
                    UnresolvedSubset uss = setItem as UnresolvedSubset;
                    outList.Add(string.Format("Element,{0}", uss.SetName));
                }
            }

            return outList;
        }


        /// <summary>
        /// Scans for repeating sequences of elements. This function may return a false positive. (i.e. the generated sequence
        /// is not the most concise form possible). This is optimized towards creating 1 QA line however so it may not be the fastest
        /// atlorithm. 
        /// </summary>
        /// <param name="elementList"></param>
        /// <param name="startElementIndex"></param>
        /// <param name="minElements"></param>
        /// <param name="startElement"></param>
        /// <param name="endElement"></param>
        /// <param name="increment"></param>
        /// <param name="numFound"></param>
        /// <returns></returns>
        private static
            bool FindGenSequence(IList<int> elementList, int startElementIndex, int minElements,
                                 out int startElement, out int endElement, out int increment, out int numFound)
        {
            // Outputs default to a single element at the start index so the caller can still write
            // it alone when false is returned.
            startElement = elementList[startElementIndex];
            endElement = startElement;
            increment = 1;
            numFound = 1;

            // Fewer than minElements left, or minElements under 3, means no range is reported.
            if (startElementIndex + minElements > elementList.Count || minElements < 3)
                 return false; //we should be able to at least have the remaining number;

            // The step between the first two elements sets the increment every following gap must
            // match.
            int testIncrement = elementList[startElementIndex + 1] - elementList[startElementIndex];

            int numElementsRemaining = elementList.Count - startElementIndex;

            for (int testElemIndex = 1; testElemIndex < numElementsRemaining - 1; testElemIndex++)
            {
                int incr = elementList[startElementIndex + testElemIndex + 1] - elementList[startElementIndex + testElemIndex];
                
                if (testIncrement != incr)
                {
                    // A break in the step ends the run. For 1,2,3,4,10 the step breaks at index 3,
                    // giving 1..4 by 1 with four elements found.
                    if (testElemIndex >= minElements)
                    {
                        numFound = testElemIndex + 1;
                        endElement = elementList[startElementIndex + numFound - 1];
                        increment = testIncrement;
                        return true;
                    }
                    else
                        return false;
                }
            }

            // No break found, so the run covers every remaining element.
            numFound = numElementsRemaining;
            endElement = elementList[startElementIndex + numFound - 1];
            increment = testIncrement;
            
            return true;
        }

        #endregion

    }
}
