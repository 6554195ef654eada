namespace LanroRen
{
    /*
        A command that can be shown in the UI and executed.
    */
    public interface hkCommand
    {
        /// <summary>
        /// The label shown for this command in the UI.
        /// </summary>
        string Name { get; }

        bool Enabled { get; }

        void Execute();
    }
}
