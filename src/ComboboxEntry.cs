/*
 * Pairs a numeric Id with a display Name; both start unset.
 */
namespace LorneDex
{
    public class ComboboxEntry
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public ComboboxEntry()
        {

        }
    }
}
