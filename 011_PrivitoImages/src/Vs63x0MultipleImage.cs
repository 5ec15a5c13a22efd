/*
 * A Gen3 multi-bank image for IsaacBig that lists its Vs63x0Image banks and takes its chip type
 * from the first of them.
 */
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Ihex;

namespace Privito.Images
{
    public class Vs63x0MultipleImage : Gen3MultipleImage
    {
        public Vs63x0MultipleImage(ImageStorage storage) : base(storage, ChipFamily.IsaacBig)
        {
        }

        public Vs63x0Image[] Vs63x0Images => Images.OfType<Vs63x0Image>().ToArray();

        /// <summary>
        /// Throws IndexOutOfRangeException when no bank was loaded as a Vs63x0Image.
        /// </summary>
        public ChipType ChipType { get => Vs63x0Images[0].ChipType; }
    }
}
