/*
 * Declares the handler signature for events that pass TimpanogosManagerEventArgs.
 */
namespace LorneDex
{
    #region Event Args

    public delegate void TimpanogosManagerEventHandler(
        object sender,
        TimpanogosManagerEventArgs e);

    #endregion //-- Event Args
}
