/*
 * Pairs a setting's display name with its numeric ID as a plain data holder.
 */
namespace LorneDex
{
    public class SettingsListItem
    {
        public string SettingsName { get; set; }

        public int ID { get; set; }
    }
}
