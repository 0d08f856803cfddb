using System;
using System.Linq;

namespace BRANELOR.Cyrarex.Controls
{
    /// <summary>
    /// Describes a block of content in a worksheet for copying.
    /// </summary>
    public class BlockDescriptor : BRANELOR.Cyrarex.Util.IObservedObject
    {
        /// <summary>
        /// Null means the block has no reference cell; Item1 is the row and Item2 the column.
        /// </summary>
        private Tuple<int, int> _referenceCell;

        private readonly int _blockIndex;
        private readonly int _topRowIndex;
        private readonly int _bottomRowIndex;
        private readonly int _leftColumnIndex;
        private readonly int _rightColumnIndex;

        private bool _isObserverRefreshing = false;
        private EventHandler _observerNotification;

        /// <summary>
        /// Instantiates a new instance of the <see cref="BlockDescriptor"/> class with the specified bounds.
        /// </summary>
        /// <param name="topRowIndex"></param>
        /// <param name="bottomRowIndex"></param>
        /// <param name="leftColumnIndex"></param>
        /// <param name="rightColumnIndex"></param>
        /// <param name="blockIndex"></param>
        public BlockDescriptor(int topRowIndex, int bottomRowIndex, int leftColumnIndex, int rightColumnIndex, int blockIndex)
        {
            _blockIndex = blockIndex;
            _topRowIndex = topRowIndex;
            _bottomRowIndex = bottomRowIndex;
            _leftColumnIndex = leftColumnIndex;
            _rightColumnIndex = rightColumnIndex;
            // Assigning through the property raises the notification, but no handler can be
            // attached yet during construction.
            Reference = null;
        }

        /// <summary>
        /// A zero-based sequential numbering index for the BlockDescriptors in a block descriptor collection.
        /// </summary>
        public int Index
        {
            get { return _blockIndex; }
        }

        /// <summary>
        /// The zero-based row index of the top row in the block.
        /// </summary>
        public int TopRow
        {
            get { return _topRowIndex; }
        }

        /// <summary>
        /// The zero-based row index of the bottom row in the block.
        /// </summary>
        public int BottomRow
        {
            get { return _bottomRowIndex; }
        }

        /// <summary>
        /// The zero-based column index of the left column in the block.
        /// </summary>
        public int LeftColumn
        {
            get { return _leftColumnIndex; }
        }

        /// <summary>
        /// The zero-based column index of the right column in the block.
        /// </summary>
        public int RightColumn
        {
            get { return _rightColumnIndex; }
        }

        /// <summary>
        /// The zero-based index of the user's selected reference cell.
        /// </summary>
        public Tuple<int, int> Reference
        {
            get { return _referenceCell; }
            set
            {
                _referenceCell = value;

                //  Notify the block container that a change has occurred in this block
                //  This marks the block container unsaved, and notifies that it needs
                //  to repaint the block descriptor.
                _observerNotification?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Determines whether the block is in the process of redrawing itself.
        /// </summary>
        public bool IsObserverRefreshing
        {
            get { return _isObserverRefreshing; }
            set { _isObserverRefreshing = value; }
        }

        /// <summary>
        /// Handles the refresh / redraw notification event.
        /// </summary>
        public event EventHandler ObserverNotification
        {
            add { _observerNotification += value; }
            remove { _observerNotification -= value; }
        }

        /// <summary>
        /// Determines whether the provided worksheet cell is contained by this block.
        /// </summary>
        /// <param name="rowIndex">The zero-based row index of the provided worksheet cell.</param>
        /// <param name="columnIndex">The zero-based column index of the provided worksheet cell.</param>
        /// <returns></returns>
        public bool ContainsCell(int rowIndex, int columnIndex)
        {
            //  Is the provided cell reference contained by this block?
            if ((rowIndex >= TopRow && rowIndex <= BottomRow) && (columnIndex >= LeftColumn && columnIndex <= RightColumn))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the provided worksheet cell is the top row in this block.
        /// </summary>
        /// <param name="rowIndex">The zero-based row index of the provided worksheet cell.</param>
        /// <param name="columnIndex">The zero-based column index of the provided worksheet cell.</param>
        /// <returns></returns>
        public bool IsTopCell(int rowIndex, int columnIndex)
        {
            //  Is the provided cell reference in the top row in this block and contained by this block?
            if ((rowIndex == TopRow) && (columnIndex >= LeftColumn && columnIndex <= RightColumn))
            {
                return true;
            }

            return false;
        }

        /// <summary> Determines whether the provided worksheet cell is the bottom row in this block.
        /// </summary>
        /// <param name="rowIndex">The zero-based row index of the provided worksheet cell.</param>
        /// <param name="columnIndex">The zero-based column index of the provided worksheet cell.</param>
        /// <returns></returns>
        public bool IsBottomCell(int rowIndex, int columnIndex)
        {
            //  Is the provided cell reference in the bottom row in this block and contained by this block?
            if ((rowIndex == BottomRow) && (columnIndex >= LeftColumn && columnIndex <= RightColumn))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the provided worksheet cell is the left column in this block.
        /// </summary>
        /// <param name="rowIndex">The zero-based row index of the provided worksheet cell.</param>
        /// <param name="columnIndex">The zero-based column index of the provided worksheet cell.</param>
        /// <returns></returns>
        public bool IsLeftCell(int rowIndex, int columnIndex)
        {
            //  Is the provided cell reference in the left column in this block and contained by this block?
            if (rowIndex >= TopRow && rowIndex <= BottomRow && columnIndex == LeftColumn)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the provided worksheet cell is the right column in this block.
        /// </summary>
        /// <param name="rowIndex">The zero-based row index of the provided worksheet cell.</param>
        /// <param name="columnIndex">The zero-based column index of the provided worksheet cell.</param>
        /// <returns></returns>
        public bool IsRightCell(int rowIndex, int columnIndex)
        {
            //  Is the provided cell reference in the right column in this block and contained by this block?
            if (rowIndex >= TopRow && rowIndex <= BottomRow && columnIndex == RightColumn)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the provided worksheet cell is the selected reference cell in this block.
        /// </summary>
        /// <param name="rowIndex">The zero-based row index of the provided worksheet cell.</param>
        /// <param name="columnIndex">The zero-based column index of the provided worksheet cell.</param>
        /// <returns></returns>
        public bool IsReference(int rowIndex, int columnIndex)
        {
            //  Is the provided cell reference the same as the reference in this block?
            if (rowIndex == Reference?.Item1 && columnIndex == Reference?.Item2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Marks the provided cell as the reference for this block. <br/>
        /// This tags the block as having user content to insert into the worksheet.
        /// </summary>
        /// <param name="rowIndex">The zero-based row index of the provided worksheet cell.</param>
        /// <param name="columnIndex">The zero-based column index of the provided worksheet cell.</param>
        public void SetReferenceCell(int rowIndex, int columnIndex)
        {
            // The reference cell is not checked against the block bounds.
            Reference = new Tuple<int, int>(rowIndex, columnIndex);
        }

        /// <summary>
        /// Clears the cell reference from this block.
        /// </summary>
        public void ResetReference()
        {
            Reference = null; //  this notifies the block container of this action.
        }

        /// <summary>
        /// Loads a block descriptor from the provided XML element.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static BlockDescriptor Load(System.Xml.Linq.XElement element)
        {
            // Returns null for a null element or any element not named Block, rather than
            // throwing.
            if (element?.Name != "Block") return null;

            int blockIndex, topRowIndex, bottomRowIndex, leftColumnIndex, rightColumnIndex;

            string attributeValue;

            attributeValue = element.Attribute("Index")?.Value;
            // Each of the five bound attributes is required; a missing or non-integer value
            // rejects the whole element.
            if (attributeValue == null || !int.TryParse(attributeValue, out blockIndex))
            {
                return null;
            }

            attributeValue = element.Attribute("TopRow")?.Value;
            if (attributeValue == null || !int.TryParse(attributeValue, out topRowIndex))
            {
                return null;
            }

            attributeValue = element.Attribute("BottomRow")?.Value;
            if (attributeValue == null || !int.TryParse(attributeValue, out bottomRowIndex))
            {
                return null;
            }

            attributeValue = element.Attribute("LeftColumn")?.Value;
            if (attributeValue == null || !int.TryParse(attributeValue, out leftColumnIndex))
            {
                return null;
            }

            attributeValue = element.Attribute("RightColumn")?.Value;
            if (attributeValue == null || !int.TryParse(attributeValue, out rightColumnIndex))
            {
                return null;
            }

            var descriptor = new BlockDescriptor(topRowIndex, bottomRowIndex, leftColumnIndex, rightColumnIndex, blockIndex);

            //  Determine whether this block has a reference cell.
            attributeValue = element.Attribute("ReferenceRow")?.Value;
            int referenceRowIndex;
            if (attributeValue != null && int.TryParse(attributeValue, out referenceRowIndex))
            {
                //  Retrieve the column reference
                attributeValue = element.Attribute("ReferenceColumn")?.Value;
                int referenceColumnIndex;
                if (attributeValue != null && int.TryParse(attributeValue, out referenceColumnIndex))
                {
                    //  Mark the block as having a reference cell.
                    descriptor.SetReferenceCell(referenceRowIndex, referenceColumnIndex);
                }
            }

            return descriptor;
        }

        /// <summary>
        /// Saves the current block descriptor to an XML element.
        /// </summary>
        /// <returns></returns>
        public System.Xml.Linq.XElement Save()
        {
            // Attribute names must match those read in Load so a saved block loads back unchanged.
            var element = new System.Xml.Linq.XElement("Block",
                    new System.Xml.Linq.XAttribute("Index", Index),
                    new System.Xml.Linq.XAttribute("TopRow", TopRow),
                    new System.Xml.Linq.XAttribute("BottomRow", BottomRow),
                    new System.Xml.Linq.XAttribute("LeftColumn", LeftColumn),
                    new System.Xml.Linq.XAttribute("RightColumn", RightColumn)
                );
            // Reference attributes are written only when set, which Load reads back as no
            // reference.
            if (Reference != null)
            {
                element.Add(
                        new System.Xml.Linq.XAttribute("ReferenceRow", Reference.Item1),
                        new System.Xml.Linq.XAttribute("ReferenceColumn", Reference.Item2)
                    );
            }

            return element;
        }
    }
}
