/*
 * An internal exception type that holds only a message.
 */
using System;

namespace ObroVik.IE.Wizard
{
    class OBDELIXUnknownAppTypeException : Exception
    {
        /// <summary>
        /// The message goes unchanged to Exception, with no inner exception.
        /// </summary>
        public OBDELIXUnknownAppTypeException(string message) : base(message)
        {
        }
    }
}
