using System;
using System.Collections.Generic;

namespace LanroRen
{
    /// <summary>
    /// Delivers named messages, with a sender and up to three arguments, to every receiver, in
    /// the order the receivers were added.
    /// </summary>
    public static class hkMessagePump
    {
        private static List<Func<object, string, object, object, object, object>> m_receivers = new List<Func<object, string, object, object, object, object>>();

        /// <summary>
        /// Adds a receiver: (sender, message, parm1, parm2, parm3) returning an object.
        /// </summary>
        public static void AddReceiver(Func<object, string, object, object, object, object> receiver)
        {
            lock (m_receivers)
            {
                m_receivers.Add(receiver);
            }
        }

        /// <summary>
        /// Removes a receiver added before.
        /// </summary>
        public static void RemoveReceiver(Func<object, string, object, object, object, object> receiver)
        {
            lock (m_receivers)
            {
                m_receivers.Remove(receiver);
            }
        }

        /// <summary>
        /// Sends a message to every receiver, on the calling thread; missing arguments are null.
        /// </summary>
        public static void Send(object sender, string message, object parm1 = null, object parm2 = null, object parm3 = null)
        {
            Func<object, string, object, object, object, object>[] receivers;
            lock (m_receivers)
            {
                receivers = m_receivers.ToArray();
            }
            foreach (Func<object, string, object, object, object, object> receiver in receivers)
            {
                receiver(sender, message, parm1, parm2, parm3);
            }
        }
    }
}
