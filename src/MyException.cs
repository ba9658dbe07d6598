using System;

namespace GalriRo
{
    /// <summary>
    /// The program's own error, thrown with a message that is shown to the user as it is.
    /// </summary>
    public class MyException : Exception
    {
        public MyException(string message) : base(message)
        {
        }
    }
}
