using System;

namespace LanroRen
{
    /// <summary>
    /// An abstract base class for command objects that need to receive context from an outside form.
    /// </summary>
    public abstract class hkReceiverCommand : hkCommand
    {
        private hkBaseNode m_receiver;

        public abstract bool Enabled { get; }

        public abstract string Name { get; }

        /// <summary>
        /// Lets a form check whether it can hand its node to this command before assigning
        /// Receiver.
        /// </summary>
        public abstract bool AcceptsReceiversOfType(Type t);

        public abstract void Execute();

        /// <summary>
        /// The form sets this context node before Execute runs. It is null until then.
        /// </summary>
        public hkBaseNode Receiver
        {
            get { return m_receiver; }
            set { m_receiver = value; }
        }
    }
}
