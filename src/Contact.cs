/*
 * Holds one phonebook contact and derives, from its name parts, the display strings and index
 * letters used to list it. Setting FirstName or Name recomputes the favourites and phonebook group
 * letters at once. UpdateContactRepresnting rebuilds one of the two name/letter pairs, favourites
 * or phonebook, for a chosen sort order. Phone details live in a list of PhoneEntry objects.
 * PhoneNumber and PhoneDesignation read and write through whichever entry is flagged as default,
 * which GetDefaultPhoneEntry finds, and PhoneNumber's setter creates that entry when none exists.
 */
using System;
using System.Collections.Generic;

namespace LorneDex
{
    public class Contact
    {
        /// <summary>
        /// Both ids stay -1 until assigned.
        /// </summary>
        int _Id = -1;
        int _ParentId = -1;

        /// <summary>
        /// The "Unknown" default matters: PhoneDesignation returns empty for an automanaged
        /// favourite whose description still equals it.
        /// </summary>
        String _sDescription = "Unknown";
        String _sFirstName = string.Empty;
        String _sLastName = string.Empty;
        /// <summary>
        /// _sName caches the display name; the Name setter writes it together with both
        /// representing names.
        /// </summary>
        String _sName = string.Empty;
        String _sRepresntingName = string.Empty;
        String _sRepresntingNamePhoneBook = string.Empty;
        String _sMiddleName = string.Empty;

        String _sGroupLetter = string.Empty;
        String _sGroupLetterPhoneBook = string.Empty;
        String _sRepresentationCompany = string.Empty;
        String _sCompany = string.Empty;


        /// <summary>
        /// IsExpanded makes UpdateContactRepresnting trim the names. The two favourite flags pick
        /// the branch for the call-frequency sort, and IsAutomanagedFavorite also affects
        /// PhoneDesignation.
        /// </summary>
        bool _IsFavorite = false;
        bool _IsExpanded = false;
        bool _IsAutomanagedFavorite = false;
        int _iCallFrequency = 0;

        /// <summary>
        /// These two backing fields are overwritten on every get and hold only the last value
        /// computed or set.
        /// </summary>
        string _sPhoneDesignation = string.Empty;
        string _sPhoneNumber = string.Empty;

        List<PhoneEntry> _lstPhoneEntries = new List<PhoneEntry>();

        public int Id { get { return _Id; } set { _Id = value; } }
        public int ParentId { get { return _ParentId; } set { _ParentId = value; } }

        public String Description { get { return _sDescription; } set { _sDescription = value; } }
        /// <summary>
        /// Setting the first name recomputes both group letters from it before storing it; for
        /// example, "ann" gives "A" for both. LastName and MiddleName setters leave the letters
        /// alone.
        /// </summary>
        public String FirstName            
        { 
            get { return _sFirstName; } 
            set 
            { 
                DetermineGroupLetter(value);
                DetermineGroupLetterPhoneBook(value);
                _sFirstName = value;
            } 
        }
        public String LastName 
        { 
            get { return _sLastName; } 
            set 
            { 
                _sLastName = value;
            }
        }

        public String Name 
        { 
            // With no name set, the getter builds one with GetFullName and caches it. Once the
            // name is non-empty, later changes to first, middle or last name no longer alter it,
            // and even all-empty parts give the non-empty " ".
            get 
            {
                if (String.IsNullOrEmpty(_sName))
                {
                    _sName = GetFullName();
                }
                return _sName; 
            } 
            // Overwrites the name, both representing names and both group letters in one step, for
            // example "Bob" gives "B" everywhere.
            set 
            { 
                DetermineGroupLetter(value);
                DetermineGroupLetterPhoneBook(value);
                _sName = value;
                _sRepresntingName = value;
                _sRepresntingNamePhoneBook = value;
            }
        }

        public String RepresntingName
        {
            get { return _sRepresntingName; }
        }

        public String RepresntingNamePhoneBook
        {
            get { return _sRepresntingNamePhoneBook; }
        }

        /// <summary>
        /// Rebuilds one representing name and its group letter from the current name parts for the
        /// sort order enType. bFavouritesPhoneBookList picks the favourites pair (RepresntingName,
        /// GroupLetter) or the phonebook pair (the PhoneBook versions). The exception is
        /// enCallFrequency, which chooses by the favourite flags instead. Sort values not listed
        /// change nothing.
        /// </summary>
        public void UpdateContactRepresnting(SortPhoneBookBy enType, bool bFavouritesPhoneBookList)
        {
            try
            {
                String sSaveFirst = "";
                String sSaveLast = "";

                // For expanded contacts, the last character of the first and last name is dropped
                // while the strings are built, so "AnnX" is used as "Ann". An empty first or last
                // name makes Remove throw; the catch prints it, and the representing names stay as
                // they were.
                if (_IsExpanded)
                {
                    sSaveFirst = _sFirstName;
                    sSaveLast = _sLastName;

                    _sFirstName = _sFirstName.Remove(_sFirstName.Length - 1);
                    _sLastName = _sLastName.Remove(_sLastName.Length - 1);
                }

                switch (enType)
                {
                    // For example, first "ann", no middle and last "Lee" give "ann Lee" with
                    // letter "A"; a middle name goes between the two.
                    case SortPhoneBookBy.enFirstName:                

                            if (bFavouritesPhoneBookList)
                            {
                                if (String.IsNullOrEmpty(_sMiddleName))
                                {
                                    _sRepresntingName = _sFirstName + " " + _sLastName;
                                }
                                else
                                {
                                    _sRepresntingName = _sFirstName + " " + _sMiddleName + " " + _sLastName;
                                }

                                DetermineGroupLetter(_sRepresntingName);
                            }
                            else
                            {
                                if (String.IsNullOrEmpty(_sMiddleName))
                                {
                                    _sRepresntingNamePhoneBook = _sFirstName + " " + _sLastName;
                                }
                                else
                                {
                                    _sRepresntingNamePhoneBook = _sFirstName + " " + _sMiddleName + " " + _sLastName;
                                }

                                DetermineGroupLetterPhoneBook(_sRepresntingNamePhoneBook);
                            }
                            break;

                    // For example, first "ann" and last "Lee" give "Lee, ann" with letter "L".
                    case SortPhoneBookBy.enLastName:              
                            if (bFavouritesPhoneBookList)
                            {
                                if (String.IsNullOrEmpty(_sMiddleName))
                                {
                                    // In the favourites list an empty last name gives a leading
                                    // space, " ann", so the letter becomes "#". The phonebook
                                    // branch below has no such check and gives ", ann", which also
                                    // yields "#".
                                    if (string.IsNullOrEmpty(_sLastName))
                                    {
                                        _sRepresntingName = " " +_sFirstName;
                                    }
                                    else
                                    {
                                        _sRepresntingName = _sLastName + ", " + _sFirstName;
                                    }
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(_sLastName))
                                    {
                                        _sRepresntingName = " " + _sFirstName + " " + _sMiddleName;
                                    }
                                    else
                                    {
                                        _sRepresntingName = _sLastName + ", " + _sFirstName + " " + _sMiddleName;
                                    }
                                }
                                DetermineGroupLetter(_sRepresntingName);
                            }
                            else
                            {
                                if (String.IsNullOrEmpty(_sMiddleName))
                                {
                                    _sRepresntingNamePhoneBook = _sLastName + ", " + _sFirstName;
                                }
                                else
                                {
                                    _sRepresntingNamePhoneBook = _sLastName + ", " + _sFirstName + " " + _sMiddleName;
                                }
                                DetermineGroupLetterPhoneBook(_sRepresntingNamePhoneBook);
                            }
                            break;

                    // The name is shown last-first, as for enLastName, but the group letter comes
                    // from Company: company "zeta" gives "Z", and an empty company gives "#".
                    case SortPhoneBookBy.enCompany:                

                            if (bFavouritesPhoneBookList)
                            {
                                if (String.IsNullOrEmpty(_sMiddleName))
                                {
                                    _sRepresntingName = _sLastName + ", " + _sFirstName;
                                }
                                else
                                {
                                    _sRepresntingName = _sLastName + ", " + _sFirstName + " " + _sMiddleName;
                                }

                                DetermineGroupLetter(_sCompany);
                            }
                            else
                            {
                                if (String.IsNullOrEmpty(_sMiddleName))
                                {
                                    _sRepresntingNamePhoneBook = _sLastName + ", " + _sFirstName;
                                }
                                else
                                {
                                    _sRepresntingNamePhoneBook = _sLastName + ", " + _sFirstName + " " + _sMiddleName;
                                }

                                DetermineGroupLetterPhoneBook(_sCompany);
                            }

                            break;

                    // This case ignores bFavouritesPhoneBookList. A favourite or automanaged
                    // favourite gets the last-first favourites name, and any other contact gets
                    // the first-last phonebook name. Both pass " " as the letter source, which is
                    // not a letter, so the letter here is always "#".
                    case SortPhoneBookBy.enCallFrequency:
                            if (_IsAutomanagedFavorite || _IsFavorite)
                            {
                                if (String.IsNullOrEmpty(_sMiddleName))
                                {
                                    if (string.IsNullOrEmpty(_sLastName))
                                    {
                                        _sRepresntingName = " " + _sFirstName;
                                    }
                                    else
                                    {
                                        _sRepresntingName = _sLastName + ", " + _sFirstName;
                                    }
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(_sLastName))
                                    {
                                        _sRepresntingName = " " + _sFirstName + " " + _sMiddleName;
                                    }
                                    else
                                    {
                                        _sRepresntingName = _sLastName + ", " + _sFirstName + " " + _sMiddleName;
                                    }
                                }

                                DetermineGroupLetter(" ");
                            }
                            else
                            {
                                if(String.IsNullOrEmpty(_sMiddleName))
                                {
                                    _sRepresntingNamePhoneBook = _sFirstName + " " + _sLastName;
                                }
                                else
                                {
                                    _sRepresntingNamePhoneBook = _sFirstName + " " + _sMiddleName + " " + _sLastName;
                                }

                                DetermineGroupLetterPhoneBook(" ");
                            }
                            break;
                    default:
                        break;
                }

                // Puts back the full names saved before trimming, so only the representing strings
                // carry the shortened values.
                if (_IsExpanded)
                {
                    _sFirstName = sSaveFirst;
                    _sLastName = sSaveLast;
                }
            }
            catch (Exception ex)
            {
                // Any exception is printed and swallowed, and the caller gets no signal.
                Console.WriteLine(ex);
            }
        }

        public String MiddleName 
        { 
            get 
            { 
                return _sMiddleName; 
            } 
            set 
            { 
                _sMiddleName = value; 
            } 
        }

        public String GroupLetter { get { return _sGroupLetter; } set { _sGroupLetter = value; } }
        public String GroupLetterPhoneBook { get { return _sGroupLetterPhoneBook; } set { _sGroupLetterPhoneBook = value; } }
        public String RepresentationCompany { get { return _sRepresentationCompany; } set { _sRepresentationCompany = value; } }

        /// <summary>
        /// Setting Company also overwrites RepresentationCompany; setting RepresentationCompany
        /// alone leaves Company unchanged.
        /// </summary>
        public String Company { get { return _sCompany; } set { _sRepresentationCompany = value; _sCompany = value; } }

        public bool IsFavorite { get { return _IsFavorite; } set { _IsFavorite = value; } }
        public bool IsExpanded { get { return _IsExpanded; } set { _IsExpanded = value; } }
        public bool IsAutomanagedFavorite { get { return _IsAutomanagedFavorite; } set { _IsAutomanagedFavorite = value; } }
        public int CallFrequency { get { return _iCallFrequency; } set { _iCallFrequency = value; } }
        /// <summary>
        /// Read-only text form of CallFrequency; for example, 12 gives "12".
        /// </summary>
        public String CallFrequencyValue { get { return Convert.ToString(_iCallFrequency); } }

        public string PhoneDesignation
        {
            // Recomputed on every read. An automanaged favourite whose Description is exactly
            // "Unknown" (case-sensitive) gives empty. Otherwise the result is the description text
            // of the default entry's phone type, or empty when no entry is flagged default.
            get
            {
                if (_IsAutomanagedFavorite && String.Compare(_sDescription,"Unknown")==0)
                {
                    _sPhoneDesignation = String.Empty;
                }
                else
                {
                    PhoneEntry Entry;

                    GetDefaultPhoneEntry(out Entry);

                    if(Entry!=null)
                    {
                        _sPhoneDesignation = EnumEx.GetDescription(Entry.EnPhoneType);
                    }
                    else
                    {
                        _sPhoneDesignation = string.Empty;
                    }
                }

                return _sPhoneDesignation;
            }

            set
            {
                // The text is turned back into a PhoneType on the default entry through
                // EnumEx.GetValueFromDescription. Without a default entry, the text is kept only
                // in the field, and the next read recomputes it.
                _sPhoneDesignation = value;

                PhoneEntry Entry;

                GetDefaultPhoneEntry(out Entry);

                if (Entry != null)
                {
                    Entry.EnPhoneType = EnumEx.GetValueFromDescription<PhoneType>(_sPhoneDesignation);                                         
                }
            }
        }

        public string PhoneNumber
        {
            get 
            {
                // Reads through to the default entry each time, so edits made directly on
                // LstPhoneEntries show up here.
                PhoneEntry Entry;

                GetDefaultPhoneEntry(out Entry);

                if (Entry != null)
                {
                    _sPhoneNumber = Entry.PhoneNumber;
                }
                else
                {
                    _sPhoneNumber = string.Empty;
                }

                return _sPhoneNumber; 
            }
            set
            {
                _sPhoneNumber = value;

                PhoneEntry Entry;

                GetDefaultPhoneEntry(out Entry);

                if (Entry != null)
                {
                    Entry.PhoneNumber = _sPhoneNumber;
                }
                else
                {
                    // With no default entry, a blank default entry is appended first and takes
                    // the number.
                    CreateDefaultBlankPhoneEntry();
                    // The new entry is the last element because CreateDefaultBlankPhoneEntry
                    // appends it.
                    _lstPhoneEntries[_lstPhoneEntries.Count - 1].PhoneNumber = _sPhoneNumber;
                }
            }
        }

        /// <summary>
        /// PhoneNumber and PhoneDesignation look up the default entry again on each access, so
        /// replacing this list changes which entry they use.
        /// </summary>
        public List<PhoneEntry> LstPhoneEntries
        {
            get { return _lstPhoneEntries; }
            set { _lstPhoneEntries = value; }
        }

        /// <summary>
        /// Returns through entry the first element flagged IsDefaultNumber. It returns null for an
        /// empty list or when none is flagged; if several are flagged, only the first is used.
        /// </summary>
        void GetDefaultPhoneEntry(out PhoneEntry entry)
        {
            entry = null;

            foreach (PhoneEntry Entry in _lstPhoneEntries)
            {
                if(Entry.IsDefaultNumber)
                {
                    entry = Entry;
                    break;
                }
            }
        }

        /// <summary>
        /// Appends an entry with an empty number, speed dial -1, home type and the default flag
        /// set, so GetDefaultPhoneEntry finds it when no earlier entry is default.
        /// </summary>
        void CreateDefaultBlankPhoneEntry()
        {
            PhoneEntry Entry = new PhoneEntry();

            Entry.PhoneNumber = "";
            Entry.SpdDial = -1;
            Entry.EnPhoneType = PhoneType.enHome;
            Entry.IsDefaultNumber = true;

            _lstPhoneEntries.Add(Entry);
        }

        /// <summary>
        /// Maps a string to a one-character index label. Null, empty, or a string starting with a
        /// digit or any non-letter gives "#"; otherwise it is the first character upper-cased, so
        /// "zoe" gives "Z", "3 Kings" gives "#" and " ann" gives "#".
        /// </summary>
        void DetermineGroupLetter(string sValue)
        {
            if ((sValue != null) && sValue.Length > 0)
            {
                if (Char.IsDigit(sValue[0]) || (sValue.Length == 0) || (!Char.IsLetter(sValue[0])))
                {
                    _sGroupLetter = "#";
                }
                else
                {
                    _sGroupLetter = sValue[0].ToString().ToUpper();
                }
            }
            else
            {
                _sGroupLetter = "#";
            }
        }
        /// <summary>
        /// Uses the same first-character rule as DetermineGroupLetter, for the phonebook's letter.
        /// </summary>
        void DetermineGroupLetterPhoneBook(string sValue)
        {
            if ((sValue != null) && (sValue.Length > 0))
            {
                if (Char.IsDigit(sValue[0]) || (sValue.Length == 0) || (!Char.IsLetter(sValue[0])))
                {
                    _sGroupLetterPhoneBook = "#";
                }
                else
                {
                    _sGroupLetterPhoneBook = sValue[0].ToString().ToUpper();
                }
            }
            else
            {
                _sGroupLetterPhoneBook = "#";
            }
        }

        /// <summary>
        /// Joins the parts with single spaces and skips the middle name when it is null or empty.
        /// An empty last name leaves a trailing space, so "Ann" alone gives "Ann ".
        /// </summary>
        public String GetFullName()
        {
            if (String.IsNullOrEmpty(_sMiddleName))
            {
                return _sFirstName + " " + _sLastName;
            }
            else
            {
              return _sFirstName + " " + _sMiddleName + " " + _sLastName;
            }
        }
    }
}
