/*
 * Entry point: runs CydaLioApp and returns its code, or returns -1 after printing any exception
 * that escapes Run.
 */
using System;

namespace CydaLio
{
    public class Program
    {
        private static int Main(string[] args)
        {
            var ret = -1;
            try
            {
                var app = new CydaLioApp();
                ret = app.Run(args);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return ret; 
        }
    }
}
