/*
 * Describes one phone number of a contact, with its speed-dial slot, default flag and phone type,
 * and supplies per-instance choice lists for speed dial and designation. Two pairs of properties
 * mirror each other: SpdDial and SpdDialPosition always hold the same value, and EnPhoneType and
 * iPhoneType keep the enum and its integer form in step, whichever one is set.
 */
using System;
using System.Collections.Generic;

namespace LorneDex
{
    public class PhoneEntry
    {
        #region private member variables
        int _iSpdDial = 0;
        int _iSpdDialPosition = 0;
        bool _bIsDefaultNumber = false;
        /// <summary>
        /// Unset, this is the enum's zero value and _iPhoneType is 0, so the pair starts in step.
        /// </summary>
        PhoneType _enPhoneType;
        int _iPhoneType = 0;
        List<string> _phoneDesignationList = null;
        List<string> _spdDialList = null;
        #endregion

        #region constructor
        public PhoneEntry()
        {
            // In this list the index of each digit equals the digit, with "None" at index 0, e.g.
            // index 3 is "3".
            _spdDialList = new List<string>();
            _spdDialList.Add("None");
            _spdDialList.Add("1");
            _spdDialList.Add("2");
            _spdDialList.Add("3");
            _spdDialList.Add("4");
            _spdDialList.Add("5");
            _spdDialList.Add("6");
            _spdDialList.Add("7");
            _spdDialList.Add("8");
            _spdDialList.Add("9");

            // Seven designation names; each PhoneEntry builds its own copy, and the setter can
            // swap in another list.
            _phoneDesignationList = new List<string>();
            _phoneDesignationList.Add("Home");
            _phoneDesignationList.Add("Work");
            _phoneDesignationList.Add("Mobile");
            _phoneDesignationList.Add("Main");
            _phoneDesignationList.Add("Office");
            _phoneDesignationList.Add("Pager");
            _phoneDesignationList.Add("Other");
        }
        #endregion

        #region public instance methods
        public string PhoneNumber { get; set; }
        public int SpdDial
        {
            get
            {
                return _iSpdDial;
            }
            set
            {
                _iSpdDial = value;
                _iSpdDialPosition = _iSpdDial;
            }
        }

        /// <summary>
        /// Computed on each read from the enum through GetDescription, so it follows EnPhoneType
        /// without a stored copy.
        /// </summary>
        public string FriendlyPhoneType
        {
            get
            {
                return _enPhoneType.GetDescription();
            }
        }
        public int SpdDialPosition
        {
            get
            {
                return _iSpdDialPosition;
            }
            set
            {
                _iSpdDialPosition = value;
                _iSpdDial = _iSpdDialPosition;
            }
        }
        public bool IsDefaultNumber
        {
            get
            {
                return _bIsDefaultNumber;
            }
            set
            {
                _bIsDefaultNumber = value;
            }
        }
        public PhoneType EnPhoneType
        {
            get
            {
                return _enPhoneType;
            }
            set
            {
                _enPhoneType = value;
                // Convert.ToInt32 yields the enum's underlying number, so iPhoneType reads back
                // the integer form.
                _iPhoneType = Convert.ToInt32(_enPhoneType);
            }
        }

        public int iPhoneType
        {
            get
            {
                return _iPhoneType;
            }
            set
            {
                _iPhoneType = value;
                // The cast does not check the value, so any integer is stored and read back
                // through EnPhoneType, whether or not PhoneType names it.
                _enPhoneType = (PhoneType)_iPhoneType;
            }
        }

        public List<string> PhoneDesignationList
        {
            get { return _phoneDesignationList; }
            set { _phoneDesignationList = value; }
        }

        public List<string> SpdDialList
        {
            get { return _spdDialList; }
            set { _spdDialList = value; }
        }
        #endregion
    }
}
