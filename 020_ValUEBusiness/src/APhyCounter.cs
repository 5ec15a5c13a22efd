/*
 * Defines counter types for a port. The base counter resets its value to zero. The two BIST
 * counters start with NaN, reset to NaN and report a fixed no-error value through NoErrorValue.
 * The intermediate BIST class leaves that value as NaN.
 */
using System;

namespace ValUE.Business
{
    public class APhyCounter : Counter
    {

        public APhyCounter(ChipPort port, string name) : base(port,name)
        {
            
        }

        public Privito.Abstractions.CounterCategory Category
            {
                         get ; set ;
            }
        
        /// <summary>
        /// Reset cannot fail here; it zeroes the value and returns true.
        /// </summary>
        public override bool Reset()
        {
            this.Value = 0;
            return true;
        }
          

      
            }

    public class APhyBistCounter : APhyCounter
    {
        public APhyBistCounter(ChipPort port, string name) : base(port, name)
        {
            
        }

        /// <summary>
        /// NaN means no no-error value is defined at this level; subclasses override it with their
        /// own constant.
        /// </summary>
        public virtual double NoErrorValue { get { return double.NaN; } }
    }
    public class APhyBistBerCounter : APhyBistCounter
    {

       

        public static readonly double NoError = -15;

        public APhyBistBerCounter(ChipPort port, string name)
            : base(port, name)
        {
            // Starts as NaN rather than zero, the same value that Reset restores.
            Value = Double.NaN;
        }
        public override double NoErrorValue { get { return NoError; } }
        /// <summary>
        /// Replaces the inherited reset to zero with NaN, keeping it consistent with the
        /// constructor.
        /// </summary>
        public override bool Reset()
        {
            this.Value = double.NaN;
            return true;
        }
    }

    public class APhyBistPerCounter : APhyBistCounter
    {
        public static readonly double NoError = -12;

        public APhyBistPerCounter(ChipPort port, string name)
            : base(port, name)
        {
            Value = Double.NaN;
        }
        public override double NoErrorValue { get { return NoError; } }
        public override bool Reset()
        {
            this.Value = double.NaN;
            return true;
        }
    }
}
