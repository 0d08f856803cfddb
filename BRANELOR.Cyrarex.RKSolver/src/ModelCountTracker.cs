using System;
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Core;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// Keeps track of how many nodes, elements and special model items exist for a given model file.
    /// </summary>
    public class ModelCountTracker
    {
        private int m_MaxNode;
        private int m_MaxElement;
        private int m_MaxAuxPanel;
        private int m_MaxCable;
        private int m_MaxProfVesselId;
        private int m_MaxProfBodyId;
        private List<string> m_ByPassedBodyIds;
        private List<string> m_ByPassedVesselIds;
        /// <summary>
        /// Takes the Keyword File storage and examines it to determine what node and elements are not in use.
        /// </summary>
        public ModelCountTracker(KeywordFileStorage KeyFileStore)
        {
            m_MaxNode = 0;
            m_MaxElement = 0;
            m_MaxAuxPanel = 0;
            m_MaxCable = 0;
            m_MaxProfVesselId = -1;
            m_MaxProfBodyId = -1;
            // With no storage or no defined items, the tracker keeps these starting values and the
            // lists of bypassed ids stay null.
            if (KeyFileStore == null || KeyFileStore.FileDefinedItems == null)
                return;
            int tempInt = 0;
            var FileDefStorage = KeyFileStore.FileDefinedItems;
            // Node numbers are collected from two item types and element numbers from two more.
            // Values that do not parse as integers are skipped, and only a larger maximum replaces
            // the current one.
            if (FileDefStorage.ContainsType(Units.LKSetEx.Get(0x721B000B)))
            {
                //tempint will be the node number for a node item.
                IEnumerable<int> numbers = FileDefStorage.GetValues(Units.LKSetEx.Get(0x721B000B)).Where(a => int.TryParse(a, out tempInt)).Select(a => int.Parse(a));
                // Max throws on an empty sequence, so it is guarded by the count check. Note that
                // the query is enumerated twice.
                if (numbers.Count() > 0)
                {
                    int MaxNodeNumber = numbers.Max();
                    if (MaxNodeNumber > m_MaxNode)
                        m_MaxNode = MaxNodeNumber;
                }
            }
            if (FileDefStorage.ContainsType(Units.LKSetEx.Get(0x721B004A)))
            {
                //tempint will be the node number for a node item.
                IEnumerable<int> numbers = FileDefStorage.GetValues(Units.LKSetEx.Get(0x721B004A)).Where(a => int.TryParse(a, out tempInt)).Select(a => int.Parse(a));
                if (numbers.Count() > 0)
                {
                    int MaxNodeNumber = numbers.Max();
                    if (MaxNodeNumber > m_MaxNode)
                        m_MaxNode = MaxNodeNumber;
                }
            }
            if (FileDefStorage.ContainsType(Units.LKSetEx.Get(0x721B0016)))
            {
                //tempint will be the element number for an element item.
                IEnumerable<int> numbers = FileDefStorage.GetValues(Units.LKSetEx.Get(0x721B0016)).Where(a => int.TryParse(a, out tempInt)).Select(a => int.Parse(a));
                if (numbers.Count() > 0)
                {
                    int MaxElementNumber = numbers.Max();
                    if (MaxElementNumber > m_MaxElement)
                        m_MaxElement = MaxElementNumber;
                }
            }
            if (FileDefStorage.ContainsType(Units.LKSetEx.Get(0x721B0034)))
            {
                //tempint will be the element number for an element item.
                IEnumerable<int> numbers = FileDefStorage.GetValues(Units.LKSetEx.Get(0x721B0034)).Where(a => int.TryParse(a, out tempInt)).Select(a => int.Parse(a));
                if (numbers.Count() > 0)
                {
                    int MaxElementNumber = numbers.Max();
                    if (MaxElementNumber > m_MaxElement)
                        m_MaxElement = MaxElementNumber;
                }
            }
            if (FileDefStorage.ContainsType(Units.LKSetEx.Get(0x721B0022)))
            {
                //tempint will be the aux panel number for an aux panel item.
                IEnumerable<int> numbers = FileDefStorage.GetValues(Units.LKSetEx.Get(0x721B0022)).Where(a => int.TryParse(a, out tempInt)).Select(a => int.Parse(a));
                if (numbers.Count() > 0)
                {
                    int MaxAuxPanelNumber = numbers.Max();
                    if (MaxAuxPanelNumber > m_MaxAuxPanel)
                        m_MaxAuxPanel = MaxAuxPanelNumber;
                }
            }
            if (FileDefStorage.ContainsType(Units.LKSetEx.Get(0x721B0004)))
            {
                //tempint will be the cable number for a cable item.
                IEnumerable<int> numbers = FileDefStorage.GetValues(Units.LKSetEx.Get(0x721B0004)).Where(a => int.TryParse(a, out tempInt)).Select(a => int.Parse(a));
                if (numbers.Count() > 0)
                {
                    int MaxCableNumber = numbers.Max();
                    if (MaxCableNumber > m_MaxCable)
                        m_MaxCable = MaxCableNumber;
                }
            }
            // The body and vessel id lists are kept as stored; values in them that parse as
            // integers also feed the profile id maxima.
            if (FileDefStorage.ContainsType(Units.LKSetEx.Get(0x721B0039)))
            {
                // profile model body ids
                m_ByPassedBodyIds = FileDefStorage.GetValues(Units.LKSetEx.Get(0x721B0039));
                IEnumerable<int> numbers = m_ByPassedBodyIds.Where(a => int.TryParse(a, out tempInt)).Select(a => int.Parse(a));
                if (numbers.Count() > 0)
                {
                    int MaxBodyId = numbers.Max();
                    if (MaxBodyId > m_MaxProfBodyId)
                        m_MaxProfBodyId = MaxBodyId;
                }
            }
            else
            {
                m_ByPassedBodyIds = new List<string>();
            }
            if (FileDefStorage.ContainsType(Units.LKSetEx.Get(0x721B0001)))
            {
                // profile model vessel ids
                m_ByPassedVesselIds = FileDefStorage.GetValues(Units.LKSetEx.Get(0x721B0001));
                IEnumerable<int> numbers = m_ByPassedVesselIds.Where(a => int.TryParse(a, out tempInt)).Select(a => int.Parse(a));
                if (numbers.Count() > 0)
                {
                    int MaxVesselId = numbers.Max();
                    if (MaxVesselId > m_MaxProfVesselId)
                        m_MaxProfVesselId = MaxVesselId;
                }
            }
            else
            {
                m_ByPassedVesselIds = new List<string>();
            }
        }
        /// <summary>
        /// Get the maximum node number in use after the node count was tabulated.
        /// </summary>
        public int MaxNodeNumber
        {
            get { return m_MaxNode; }
        }
        /// <summary>
        /// Gets the maximum auxillary node number in use after the node count was tabulated.
        /// </summary>
        public int MaxAuxNodeNumber
        {
            get { return m_MaxNode; }
        }
        /// <summary>
        /// Get the maximum element number in use after the element count was tabulated.
        /// </summary>
        public int MaxElementNumber
        {
            get { return m_MaxElement; }
        }
        /// <summary>
        /// Gets the maximum auxillary element number in use after the element count was tabulated.
        /// </summary>
        public int MaxAuxElementNumber
        {
            get { return m_MaxElement; }
        }
        /// <summary>
        /// Gets the maximum aux panel number in use after the aux panel count was tabulated.
        /// </summary>
        public int MaxAuxPanelNumber
        {
            get { return m_MaxAuxPanel; }
        }
        /// <summary>
        /// Gets the maximum line number in use after the line count was tabulated.
        /// </summary>
        public int MaxCableNumber
        {
            get { return m_MaxCable; }
        }
        /// <summary>
        /// Gets the maximum model vessel id in use after the vessel ids were tabulated.
        /// </summary>
        public int MaxProfileVesselId
        {
            get { return m_MaxProfVesselId; }
        }
        /// <summary>
        /// Gets the maximum model body id in use after the body ids were tabulated.
        /// </summary>
        public int MaxProfileBodyId
        {
            get { return m_MaxProfBodyId; }
        }
        /// <summary>
        /// Gets the next available node number available for use.
        /// </summary>
        public int GetNextNodeNumber()
        {
            return GetNextNodeNumber(1);
        }
        /// <summary>
        /// Gets the starting point node in a range of N nodes available for use.  Can also be thought of as the amount of nodes desired.
        /// For concatenable models, Reserve 2 but get one number.  2-1 = 1 is what the next model's range will start at.
        /// </summary>
        public int GetNextNodeNumber(int NodesToTake)
        {
            int toRet = m_MaxNode + 1;
            m_MaxNode += NodesToTake;
            return toRet;
        }
        /// <summary>
        /// Gets the next available auxillary node number available for use.
        /// </summary>
        public int GetNextAuxNodeNumber()
        {
            return GetNextNodeNumber();
        }
        /// <summary>
        /// Gets the starting point node in a range of N auxillary nodes available for use. Can also be thought of as the amount of nodes desired.
        /// </summary>
        public int GetNextAuxNodeNumber(int NodesToTake)
        {
            return GetNextNodeNumber(NodesToTake);
        }
        /// <summary>
        /// Gets the next available element number available for use.
        /// </summary>
        public int GetNextElementNumber()
        {
            return GetNextElementNumber(1);
        }
        /// <summary>
        /// Gets the starting point of a range of N elements available for use. Can also be thought of as the amount of elements desired.
        /// For concatenable models, Reserve 2 but get one number.  2-1 = 1 is what the next model's range will start at.
        /// </summary>
        public int GetNextElementNumber(int ElementsToTake)
        {
            int toRet = m_MaxElement + 1;
            m_MaxElement += ElementsToTake;
            return toRet;
        }
        /// <summary>
        /// Gets the next available auxillary element number available for use.
        /// </summary>
        public int GetNextAuxElementNumber()
        {
            return GetNextElementNumber();
        }
        /// <summary>
        /// Gets the starting point of a range of N available auxillary elements for use.
        /// </summary>
        public int GetNextAuxElementNumber(int ElementsToTake)
        {
            return GetNextElementNumber(ElementsToTake);
        }
        /// <summary>
        /// Gets the next available aux panel number available for use.
        /// </summary>
        public int GetNextAuxPanelNumber()
        {
            return GetNextAuxPanelNumber(1);
        }
        /// <summary>
        /// Gets the starting point node in a range of N available aux panels available for use.  Can also be thought of as the amount of panels desired.
        /// For concatenable models, Reserve 2 but get one number.  2-1 = 1 is what the next model's range will start at.
        /// </summary>
        public int GetNextAuxPanelNumber(int PanelsToTake)
        {
            int toRet = m_MaxAuxPanel + 1;
            m_MaxAuxPanel += PanelsToTake;
            return toRet;
        }
        /// <summary>
        /// Gets the next available line number available for use.
        /// </summary>
        public int GetNextCableNumber()
        {
            return GetNextCableNumber(1);
        }
        /// <summary>
        /// Gets the starting point node in a range of N lines available for use.  Can also be thought of as the amount of lines desired.
        /// </summary>
        public int GetNextCableNumber(int CablesToTake)
        {
            int toRet = m_MaxCable + 1;
            m_MaxCable += CablesToTake;
            return toRet;
        }
        /// <summary>
        /// Gets the next available model vessel id.
        /// </summary>
        public int GetNextProfileVesselId()
        {
            m_MaxProfVesselId++;
            return m_MaxProfVesselId;
        }
        /// <summary>
        /// gets the next available model body id.
        /// </summary>
        public int GetNextProfileBodyId()
        {
            m_MaxProfBodyId++;
            return m_MaxProfBodyId;
        }
    }
}
