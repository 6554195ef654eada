using System;
using System.Windows.Forms;
using System.Reflection;

namespace LanroRen
{
    // Carries a command (or a command type) through drag and drop so it can be executed on the object it is dropped onto.
    // Commands are executed inside an undo group.
    public class hkDragAndDropCommandBroker
    {
        private Type m_commandType; // The type of command being ran, we will initialize a new command from this type on command.
        private hkReceiverCommand m_command; // An already instanced command, if one was supplied.

        public Type CommandType { get { return m_commandType; } } // Type of command this broker is trying to instance.

        // Constructs a broker from a command type.
        public hkDragAndDropCommandBroker(Type commandType)
        {
            m_commandType = commandType;
        }

        // Constructs a broker from an already instanced command.
        public hkDragAndDropCommandBroker(hkReceiverCommand command)
        {
            m_command = command;
            // The type is kept as well so CommandType works for both constructors.
            m_commandType = command.GetType();
        }

        // Returns true if an object of TargetObjectType is can be passed into the currently stored command.
        public bool CanDropInto(Type targetObjectType)
        {
            // First check if we've got a command already instanced, e.g. was copied from a context menu, and we know it's receiver type.
            if (m_command != null) return m_command.AcceptsReceiversOfType(targetObjectType);

            // If the command type is receptive to just passing the type into it's constructor, the command will be deemed capable.
            if (hkAssembly.FindConstructor(m_commandType, targetObjectType) != null) return true;

            // Failed all deducing approaches, it's not a tragedy, the command just rejects the dropping of the object supplied down it's throat.
            return false;
        }

        // Attempts to execute a drop on the given targetObjectType.
        public bool ExecuteDrop(object targetObject)
        {
            // Alias the command name from reflection.
            string UndoCommandName;
            object[] attributes;
            hkUndoDescriptionAttribute attrib;
            // The undo group name is the command's Name unless the class has an hkUndoDescription
            // attribute, whose text wins.
            if (m_command != null)
            {
                m_command.Receiver = targetObject as hkBaseNode;
                UndoCommandName = m_command.Name;
                attributes = m_command.GetType().GetCustomAttributes(typeof(hkUndoDescriptionAttribute), false);
                if (attributes.Length > 0)
                {
                    attrib = attributes[0] as hkUndoDescriptionAttribute;
                    UndoCommandName = attrib.Text;
                }
                // Call execute on the command with fake undo group.
                // Begin and end wrap Execute so all of its edits undo as one step under the same
                // name.
                hkUndoSystem.BeginGroup(UndoCommandName);
                m_command.Execute();
                hkUndoSystem.EndGroup(UndoCommandName);
                return true;
            }
            // We've got a type, check if it can take our target object.
            ConstructorInfo constructor = hkAssembly.FindConstructor(m_commandType, targetObject.GetType());
            // Without an instance, a new command is built through a constructor taking the
            // target's type, so every drop runs a fresh command.
            if (constructor != null)
            {
                object instance = constructor.Invoke(new object[] { targetObject });
                hkCommand commandObject = instance as hkCommand;
                UndoCommandName = commandObject.Name;
                attributes = commandObject.GetType().GetCustomAttributes(typeof(hkUndoDescriptionAttribute), false);
                if (attributes.Length > 0)
                {
                    attrib = attributes[0] as hkUndoDescriptionAttribute;
                    UndoCommandName = attrib.Text;
                }
                // Call execute on the command with fake undo group.
                if (commandObject != null)
                {
                    hkUndoSystem.BeginGroup(UndoCommandName);
                    commandObject.Execute();
                    hkUndoSystem.EndGroup(UndoCommandName);
                    return true;
                }
            }
            return false; // Failed to execute.
        }

        // Command can be dropped into the given type.
        public static bool CanDropInto(DragEventArgs drgevent, Type targetObjectType)
        {
            // Alias the dragged object from the dragdrop event.
            hkDragAndDropCommandBroker commandData = hkFormUtils.GetDataFromWinFormsDataObject(drgevent.Data, typeof(hkDragAndDropCommandBroker)) as hkDragAndDropCommandBroker;
            // Returns false when the dragged data carries no broker.
            if (commandData != null)
            {
                return commandData.CanDropInto(targetObjectType);
            }
            return false;
        }

        // Attempts to execute the command on the given object target (discovery of receiver done by broker object.)
        public static bool ExecuteDrop(DragEventArgs drgevent, object targetObject)
        {
            hkDragAndDropCommandBroker commandData = hkFormUtils.GetDataFromWinFormsDataObject(drgevent.Data, typeof(hkDragAndDropCommandBroker)) as hkDragAndDropCommandBroker;
            if (commandData != null)
            {
                return commandData.ExecuteDrop(targetObject);
            }
            return false;
        }
    }
}
