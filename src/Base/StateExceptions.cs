/*
 * Three InvalidOperationException types with fixed messages: one for calls that need the component
 * open (Active), one for calls that need it closed, and one for items not yet saved on the server.
 */
using System;
namespace QuariBex.Base
{
    public class RequiredActiveStateException : InvalidOperationException
    {
        public RequiredActiveStateException() : base("The component must be open (Active) for this call.")
        {
        }
    }

    public class RequiredNonActiveStateException : InvalidOperationException
    {
        public RequiredNonActiveStateException() : base("The component must be closed for this call.")
        {
        }
    }

    public class NotSavedException : InvalidOperationException
    {
        public NotSavedException() : base("The item has not been saved on the server yet.")
        {
        }
    }
}
