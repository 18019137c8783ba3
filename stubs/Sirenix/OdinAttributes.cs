// Stand-in for Sirenix Odin Inspector's InfoBox attribute (inspector annotation only).
using System;

namespace Sirenix.OdinInspector
{
    public enum InfoMessageType
    {
        None,
        Info,
        Warning,
        Error
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class InfoBoxAttribute : Attribute
    {
        public string Message;
        public InfoMessageType InfoMessageType;

        /// <summary>
        /// Odin's optional third argument, a visible-if member name, is absent here.
        /// </summary>
        public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info)
        {
            Message = message;
            InfoMessageType = infoMessageType;
        }
    }
}
