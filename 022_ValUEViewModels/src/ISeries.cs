/*
 * A titled series of data points that can be switched between active and inactive.
 */
using System.Collections.Generic;
using Privito.Abstractions;

namespace ValUE.ViewModels
{
    public interface ISeries
    {
        string Title { get; }
        bool IsActive { get; set; }
        IEnumerable<IDataPoint> Points { get; }
    }
}
