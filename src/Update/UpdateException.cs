/*
 * Defines an exception that carries an UpdateError code with its message, keeps that code through
 * serialization, and puts it at the front of the ToString text.
 */
using System;
using System.Runtime.Serialization;

namespace Foundation.Update
{
    [Serializable]
    public class UpdateException : Exception
    {
        private readonly UpdateError updaterError;

        /// <summary>
        /// Constructors that take no code set it to UpdateError.Unknown.
        /// </summary>
        public UpdateException(string message) : this(UpdateError.Unknown, message) { }

        /// <summary>
        /// The message is empty here, so ToString prints only the code.
        /// </summary>
        public UpdateException(UpdateError updaterError) : this(updaterError, string.Empty) { }

        public UpdateException(string message, Exception inner) : this(UpdateError.Unknown, message, inner) { }
         
        public UpdateException(UpdateError updaterError, string message) : this(updaterError, message, null) { }

        /// <summary>
        /// Every public constructor chains here, and this is the only place besides deserialization
        /// that sets the code.
        /// </summary>
        UpdateException(UpdateError updaterError, string message, Exception inner)
            : base(message, inner) { this.updaterError = updaterError;  }

        protected UpdateException(SerializationInfo info, StreamingContext context)
            : base(info, context) { this.updaterError = (UpdateError)info.GetValue("Error", typeof(UpdateError)); }
         
        public UpdateError Error { get { return updaterError; } }

        public override string ToString()
        {
            string description = Error.ToString();
            // For a code X and the message "disk full", this gives "X: disk full".
            if (!String.IsNullOrEmpty(Message))
            {
                description += ": " + Message;
            }
            return description;
        }
        
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Error", Error);
        }
    }
}
