using System.Windows.Input;

namespace LorneDex
{
    public static class GetCharFromKeyUtil
    {
        /// <summary>
        /// Character of a digit key (D0-D9, NumPad0-NumPad9); callers pass only those.
        /// </summary>
        public static char GetCharFromKey(Key key)
        {
            if (key >= Key.NumPad0 && key <= Key.NumPad9)
                return (char)('0' + (key - Key.NumPad0));
            return (char)('0' + (key - Key.D0));
        }
    }
}
