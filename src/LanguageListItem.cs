/*
 * Pairs a language's display name with its numeric ID as a plain data holder.
 */
namespace LorneDex
{
    class LanguageListItem
    {
        public string LanguageName { get; set; }

        public int ID { get; set; }
    }
}
