/*
 * Pairs a Name and an Id, settable through the two-argument constructor, with an optional
 * Description.
 */
using System;

namespace LorneDex
{
    public class SortEntry
    {
        public String Name { get; set; }
        public int Id { get; set; }

        public SortEntry()
        {

        }

        public SortEntry(string name, int id)
        {
            Name = name;
            Id = id;
        }

        public String Description { get; set; }
    }
} 
