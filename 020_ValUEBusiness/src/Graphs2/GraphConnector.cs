/*
 * Wraps a port entity as a connector of the Graphs2 model, with an owning node and a type that
 * defaults to InOut. Create picks the wrapper by port class, and the specialised wrappers narrow
 * the type from the port itself.
 */
using Privito.Abstractions;
using Privito.Discovering;

namespace ValUE.Business.Graphs2 {
    public abstract class GraphConnector {

        public GraphNode Node { get; set; }
        public object InternalEntity { get; protected set; }
        public ConnectorType Type { get; set; } = ConnectorType.InOut;

        public GraphConnector(object entity) {
            InternalEntity = entity;
        }

        public static GraphConnector Create(ChipPort port) {

            // The specific port classes are tested before the fallback, so any other ChipPort
            // becomes a GraphConnectorChipPort with the default InOut type.
            if (port is APhyPort aphyPort)
                return new GraphConnectorAPhyPort(aphyPort);
            
            if (port is CsiPort csiPort)
                return new GraphConnectorCsiPort(csiPort);
            
            return new GraphConnectorChipPort(port);
        }
    }

    /// <summary>
    /// a concrete typed GraphConnector wrapping a connector entity
    /// </summary>
    /// <typeparam name="TEntity">connector entity type</typeparam>
    public class GraphConnectorT<TEntity> : GraphConnector {

        public GraphConnectorT(TEntity entity) : base(entity) { }
        /// <summary>
        /// Setting Node here does not add this connector to that node's connector list.
        /// </summary>
        public GraphConnectorT(TEntity entity, GraphNode node) : base(entity) {
            Node = node;
        }

        /// <summary>
        /// Entity casts the stored object back to TEntity.
        /// </summary>
        public TEntity Entity { get { return (TEntity)InternalEntity; } }
    }

    public class GraphConnectorCsiPort : GraphConnectorT<CsiPort> {
        public GraphConnectorCsiPort(CsiPort entity) : base(entity) {
            // A CsiPort on the North side becomes Out, and every other side becomes In.
            Type = entity.Side == PortSide.North ? ConnectorType.Out : ConnectorType.In;
        }
    }

    public class GraphConnectorChipPort : GraphConnectorT<ChipPort> {
        public GraphConnectorChipPort(ChipPort entity) : base(entity) { }
    }

    /// <summary>
    /// connector for APhy ports of Va70xx chips
    /// </summary>
    public class GraphConnectorAPhyPort : GraphConnectorT<APhyPort> {

        /// <summary>
        /// besides base entity related, sets APhyPort type according to the underlying Va70xx chip nature
        /// </summary>
        public GraphConnectorAPhyPort(APhyPort entity) : base(entity) {

            // Chips matching neither check keep the InOut default.
            if (entity.Chip.IsVa7044()) Type = ConnectorType.In;
            else if (entity.Chip.IsVa7031()) Type = ConnectorType.Out;
        }
    }
}
