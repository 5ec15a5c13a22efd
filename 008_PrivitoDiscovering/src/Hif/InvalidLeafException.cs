/*
 * Thrown by Leaf.CheckIsValid when a leaf fails validation.
 */
using System;

namespace Privito.Discovering.Hif
{
    public class InvalidLeafException : Exception
    {
        public InvalidLeafException(string message) : base(message) { }
    }
}
