/*
 * Exception subclass that only passes its message to Exception.
 */
using System;

namespace Privito.Images
{
    public class ImageParsingError : Exception
    {
        public ImageParsingError(string message) : base(message)
        {
        }
    }
}
