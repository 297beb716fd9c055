using System;
using System.Linq;

namespace DBQuery.BusinessEntity
{
    /// <summary>
    /// Keeps one used/free flag for each letter from 'a' to 'z' (26 slots). Slot 'c' is stored at
    /// index 2.
    /// </summary>
    public class InstanceSlots
    {
        // field
        private bool[] _instSlots;
        private Int32 _ascRangeFrom = 97; // ascii 'a'
        private Int32 _ascRangeTo = 122; // ascii 'z'

        /*! \brief Constructor.
         ****/
        public InstanceSlots(String slotString)
        {
            // 122 - 97 + 1 = 26 entries.
            _instSlots = new bool[(_ascRangeTo - _ascRangeFrom) + 1];

            char[] slotLetters = slotString.ToCharArray();
            Int32 slot = 0;

            // The first character is skipped, so it never marks a slot. Only the characters after
            // it are treated as letters of slots in use.
            for (Int32 i = 1; i < slotLetters.Length; i++) // start from the second character
            {
                slot = (Int32)slotLetters[i];
                // Any character outside 'a' to 'z' gives an index out of range and throws. For
                // example, 'A' gives 65 - 97 = -32.
                _instSlots[slot - _ascRangeFrom] = true;
            }
        }

        /*! \brief This method allocates the first free slot for the client
          *  \param the allocated slot, a slot string which includes all the available slots
         ****/
        public void AllocateSlot(
            out String allocatedSlot,
            out String slotString)
        {
            allocatedSlot = String.Empty;

            // Takes the lowest free letter. If 'a' and 'b' are taken, this returns
            // "DbQueryInst\slotc".
            for (Int32 i = 0; i < _instSlots.Length; i++)
            {
                if (!_instSlots[i])
                {
                    _instSlots[i] = true;
                    allocatedSlot = string.Format("DbQueryInst\\slot{0}", (char)(i + _ascRangeFrom));
                    slotString = this.GenerateSlotString();
                    return;
                }
            }

            // When all 26 slots are taken, nothing is marked and only the bare letter "z" is
            // returned, not the slot path.
            allocatedSlot = ((char)(_ascRangeTo)).ToString();
            slotString = "abcdefghijklmnopqrstuvwxyz";

            return;
        }

        /*! \brief This method generates a string which includes all the available slots
         ****/
        private String GenerateSlotString()
        {
            // The letters of the slots in use, in order, for example "abd".
            String slotString = String.Empty;

            for (Int32 i = 0; i < _instSlots.Length; i++)
            {
                if (_instSlots[i])
                {
                    slotString += (((char)(i + _ascRangeFrom))).ToString();
                }
            }

            return slotString;
        }

        /*! \brief This method frees a slot
         *  \param the allocated slot
         *  \return the slot string after the slot is freed
         ****/
        public String DeleteSlot(string value)
        {
            // Only the first character of value is read, so it must be a single letter from 'a' to
            // 'z'. An empty string throws.
            Int32 slot = (Int32)value.ToCharArray()[0];
            _instSlots[slot - _ascRangeFrom] = false;

            return GenerateSlotString();
        }
    }
}
