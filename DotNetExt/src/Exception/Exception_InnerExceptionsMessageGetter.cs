using System.Collections.Generic;

namespace DotNetExt.Exception
{
    public class Exception_InnerExceptionsMessageGetter
    {
        /// <summary>
        /// The messages of the inner exceptions, outermost first, joined by a blank. With
        /// includeMessageOfThisException the message of the exception itself comes first.
        /// </summary>
        public string GetInnerExceptionsMessagesAsString(System.Exception exception, bool includeMessageOfThisException)
        {
            List<string> messages = new List<string>();
            System.Exception current = includeMessageOfThisException ? exception : exception?.InnerException;
            while (current != null)
            {
                messages.Add(current.Message);
                current = current.InnerException;
            }

            return string.Join(" ", messages);
        }
    }
}
