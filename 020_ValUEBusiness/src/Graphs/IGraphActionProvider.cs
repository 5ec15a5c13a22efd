/*
 * Supplies the list of actions a graph element offers.
 */
using System.Collections.Generic;

namespace ValUE.Business.Graphs
{
    public interface IGraphActionProvider
    {
        List<GraphAction> Actions { get; }        
    }
}
