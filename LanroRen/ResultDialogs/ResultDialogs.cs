namespace ResultDialogs
{
    // The namespace of the tool's result dialogs, which hkToolStripMenuFactory imports; none of
    // its types is used by the menus.
}
