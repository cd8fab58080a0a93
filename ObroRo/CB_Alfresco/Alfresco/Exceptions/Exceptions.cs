/*
 * Defines two exceptions with fixed messages: one for a rejected user name or password, one for a
 * URL with no server behind it.
 */
using System;

namespace CB_Alfresco.Alfresco.Exceptions
{
    internal class InvalidCredentialsException : Exception
    {
        internal InvalidCredentialsException()
            : base("Invalid user name or password.")
        {
        }
    }

    internal class UrlIsNotAlfresco : Exception
    {
        internal UrlIsNotAlfresco()
            : base("No Alfresco server found at this URL.")
        {
        }
    }
}
