/*
 * Holds the UptLeaf records of one UptImage and resolves their definitions through an
 * ILeafDatabase, passing itself as the ILeafFilter. The constructor parses the image payload into
 * leaves, and keeps record addresses that have no definition as orphans. The header properties
 * read and write Image.Header directly. Saving serializes the leaves sorted by Order, optionally
 * adds an RnD permission record, and passes the byte records to the image. Merge copies leaves
 * from another package using rules for duplicate addresses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Common.Ihex;
using Privito.Images;
using Privito.Leaves;
using Privito.Discovering;

namespace ValUE.Business.Upt
{
    public class UptPackage : ILeafFilter
    {
        /// <summary>
        /// Creates a fresh image for the family through UptImage.Create and chains to the main
        /// constructor.
        /// </summary>
        public UptPackage(ILeafDatabase database, ChipFamily family)
             : this(database, UptImage.Create(null, family))
        {
        }

        private readonly List<UptLeaf> _leaves = new List<UptLeaf>();
        /// <summary>
        /// Addresses read from the payload that the database could not resolve; only TryLoadLeaves
        /// adds to this list.
        /// </summary>
        private readonly List<LeafAddress> _orphanAddresses = new List<LeafAddress>();

        public UptPackage(ILeafDatabase database, UptImage image)
        {
            Database = database ?? throw new ArgumentNullException(nameof(database));
            Image = image ?? throw new ArgumentNullException(nameof(image));

            // Runs after Database and Image are assigned, because loading needs both of them and
            // passes this package as the filter.
            TryLoadLeaves();
        }

        public ILeafDatabase Database { get; }

        public UptImage Image { get; }

        public IEnumerable<UptLeaf> Leaves => _leaves;

        public IEnumerable<LeafAddress> UnsupportedAddresses =>
            _orphanAddresses.Where(x => x != (LeafAddress)Privito.Discovering.Hif.LeafAddresses.RnDPermission);
        public bool ContainsRnDPermission => _orphanAddresses.Contains((LeafAddress)Privito.Discovering.Hif.LeafAddresses.RnDPermission);

        /// <summary>
        /// True when the RnD permission address was among the orphans; otherwise true only if some
        /// leaf has the EngineeringOnly role.
        /// </summary>
        public bool ContainsRndLeaves => !ContainsRnDPermission ? _leaves.Any(x => x.Role == LeafRole.EngineeringOnly) : true;

        public UptLeaf this[string address] => this[LeafAddress.Parse(address)];

        public UptLeaf this[LeafAddress address]
        {
            get
            {
                // SingleOrDefault throws if more than one leaf shares the address, which can
                // happen with indexed or AllowMultiple leaves; use FindLeaves for those.
                return _leaves.SingleOrDefault(x => x.Address == address);
            }
        }

        public UptLeaf this[string address, byte parameter] => this[LeafAddress.Parse(address), parameter];

        public UptLeaf this[LeafAddress address, byte parameter]
        {
            get
            {
                // Matches only leaves whose ParameterValue is exactly the single byte given.
                return _leaves.SingleOrDefault(x => x.Address == address && x.ParameterValue.SequenceEqual(new byte[] { parameter }));
            }
        }

        public IEnumerable<LeafAddress> Addresses => Leaves.Select(x => x.Address).Distinct();

        public ChipFamily Family => Image.Header.Family;

        public ChipType Chip
        {
            get { return Image.Header.Chip; }
            set { Image.Header.Chip = value; }
        }

        public ChipSide Side
        {
            get { return Image.Header.Side; }
            set { Image.Header.Side = value; }
        }

        public FirmwareVersion FwVersion
        {
            get { return Image.Header.FwVersion; }
            set { Image.Header.FwVersion = value; }
        }

        public UptHeaderVersion HeaderVersion => Image.Header.HeaderVersion;

        public bool EndiannessFlag
        {
            get => Image.Header.HeaderVersion.EndiannessFlag;
            set => Image.Header.HeaderVersion.EndiannessFlag = value;
        }

        public UptEndianness Endianness
        {
            get => Image.Header.Endianness;
            set => Image.Header.Endianness = value;
        }

        public UptLeaf AddLeaf(string address)
        {
            return AddLeaf(LeafAddress.Parse(address));
        }

        public UptLeaf AddLeaf(LeafAddress address)
        {
            // Passes this package as the ILeafFilter, which exposes the image's chip, side and
            // version through the explicit members at the end.
            var leaf = Database.FindLeaf(address, this);
            if (leaf == null)
                throw new InvalidOperationException($"Could not find leaf {address}.");

            var uptLeaf = UptLeaf.Create(leaf);
            AddLeaf(uptLeaf);
            return uptLeaf;
        }

        public void AddLeaves(IEnumerable<UptLeaf> leaves)
        {
            foreach (var leaf in leaves)
                AddLeaf(leaf);
        }

        public void AddLeaf(UptLeaf leaf)
        {
            // No duplicate check is made here; the leaf also gets a back-reference to this
            // package.
            _leaves.Add(leaf);
            leaf.Package = this;
        }

        public void RemoveLeaves(LeafAddress address)
        {
            // Removes every leaf at the address, including all indexed and parameter variants.
            _leaves.RemoveAll(x => x.Address == address);
        }

        public IEnumerable<UptLeaf> FindLeaves(LeafAddress address)
        {
            return Leaves.Where(x => x.Address == address);
        }

        public void Save(string path, ChipType chip, ChipSide side, FirmwareVersion version, UptFileNumber settings, bool deadcode = false)
        {
            // These header fields are changed on the shared image before saving and keep their new
            // values afterwards.
            Image.Header.Chip = chip;
            Image.Header.Side = side;
            Image.Header.FwVersion = version;
            Image.Header.UptFileNumber = settings;

            Save(path, deadcode);
        }

        public void Save(string path, bool deadcode = false)
        {
            var records = SerializeLeaves(deadcode);
            Image.Save(path, records);
        }

        public void Save(ImageStorage storage, bool deadcode = false)
        {
            var records = SerializeLeaves(deadcode);
            Image.Save(storage, records);
        }

        /// <summary>
        /// Adds deadcode entry to the leaves before serialization if asked.
        /// </summary>
        private List<byte[]> SerializeLeaves(bool deadcode)
        {
            // Works on a copy so that the optional RnD permission leaf is never added to _leaves.
            var leaves = _leaves.ToList();

            if (deadcode)
            {
                var rndPerLeaf = new RnDPermissionLeaf()
                {
                    Package = this,
                    ValueByteArray = Privito.Discovering.Hif.RnDPermissionLeaf.Password
                };
                leaves.Add(rndPerLeaf);
            }

            // OrderBy is stable, so leaves with equal Order keep their insertion order.
            return leaves.OrderBy(x => x.Order).Select(x => x.SerializeRecord()).ToList();
        }

        private void TryLoadLeaves()
        {
            // Without storage there is no payload, so the package starts with no leaves and no
            // orphans.
            if (Image == null || Image.Storage == null)
                return;

            var reader = new ByteReader(Image.GetPayload());
            for (int i = 0; i < Image.Header.LeavesCount; i++)
            {
                // The record is read before the lookup, so the reader advances past orphan records
                // too and stays aligned for the next record.
                UptLeaf.ReadRecord(reader, HeaderVersion, out var address, out var valueSize, out var value);
                var leafDef = Database.FindLeaf(address, this);
                if (leafDef == null)
                {
                    _orphanAddresses.Add(address);
                    continue;
                }

                try
                {
                    var leaf = UptLeaf.Create(leafDef);
                    // The leaf is added before LoadRecord, so Package is already set while its
                    // value loads.
                    AddLeaf(leaf);
                    leaf.LoadRecord(valueSize, value);
                }
                catch (Exception e)
                {
                    // Wraps any load failure with the leaf name and address and keeps the original
                    // as the inner exception, so construction fails.
                    throw new Exception($"Error loading leaf {leafDef.Data.Name} ({leafDef.Address}){Environment.NewLine}{e.Message}", e);
                }
            }
        }

        public bool ContainsLeaf(LeafAddress address)
        {
            return Leaves.Select(x => x.Address).Contains(address);
        }

        public void Merge(UptPackage package)
        {
            // Example: an incoming leaf with a new address is always added. An indexed leaf at an
            // existing address is added only if no leaf has the same address and Index. A plain
            // leaf at an existing address is added only when AllowMultiple is set. Leaves added
            // earlier in the loop count as existing for later ones.
            foreach (var leaf in package.Leaves)
            {
                if (ContainsLeaf(leaf.Address))
                {
                    if (leaf.IndexCount > 0)
                    {
                        if (Leaves.FirstOrDefault(x => x.Address == leaf.Address && x.Index == leaf.Index) != null)
                            continue;
                        // Uses _leaves.Add rather than AddLeaf, so the merged leaf's Package is
                        // left unchanged.
                        _leaves.Add(leaf);
                        continue;
                    }
                    if (!leaf.Definition.Data.AllowMultiple)
                        continue;
                    _leaves.Add(leaf);
                    continue;
                }
                _leaves.Add(leaf);
            }
        }

        ChipType? ILeafFilter.Chip => Image.Chip;

        /// <summary>
        /// Reports no side for families where HasSides is false.
        /// </summary>
        ChipSide? ILeafFilter.Side => Image.Family.HasSides() ? (ChipSide?)Image.Side : null;

        FirmwareVersion? ILeafFilter.Version => Image.Version;
    }
}
