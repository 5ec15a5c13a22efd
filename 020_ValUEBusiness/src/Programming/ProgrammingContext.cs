using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering;
using Privito.Images;

namespace ValUE.Business.Programming
{
    /// <summary>
    /// What the programmer view may do with a chip: the images to program, which operations are
    /// enabled and selected, and the checks the images must pass. Families refine it in derived
    /// contexts.
    /// </summary>
    public class ProgrammingContext
    {
        protected readonly List<Image> _images = new List<Image>();
        private readonly List<Func<List<Image>, IEnumerable<string>>> _validators = new List<Func<List<Image>, IEnumerable<string>>>();
        private List<string> _errors = new List<string>();

        protected ProgrammingContext(IChip chip, ProtocolType protocol)
        {
            Chip = chip ?? throw new ArgumentNullException(nameof(chip));
            Protocol = protocol;
            InitCheck();
            InitValidators(_validators);
        }

        public static ProgrammingContext Create(IChip chip, ProtocolType protocol)
        {
            if (chip.Family.IsAPhy())
                return new APhyProgrammingContext(chip, protocol);
            if (chip.Family == ChipFamily.Ayalon)
                return new AyalonProgrammingContext(chip, protocol);
            if (chip.Family.IsHdbtGen3())
                return new Gen3ProgrammingContext(chip, protocol);
            return new ProgrammingContext(chip, protocol);
        }

        public IChip Chip { get; }

        public ProtocolType Protocol { get; set; }

        public ProgrammingConfig Config { get; } = new ProgrammingConfig();

        public IEnumerable<Image> Images => _images.ToArray();

        public IEnumerable<string> Errors => _errors;

        public bool IsValid => _errors.Count == 0;

        #region Operations

        public bool EraseSelected { get; set; }

        public bool BurnSelected { get; set; }

        public bool VerifySelected { get; set; }

        public bool LoadSelected { get; set; }

        public bool ResetSelected { get; set; }

        public virtual bool CanErase => true;

        public virtual bool CanBurn => true;

        public virtual bool CanVerify => true;

        public virtual bool CanLoad => false;

        public virtual bool CanReset => true;

        public virtual bool EraseEnabled => CanErase;

        public virtual bool BurnEnabled => CanBurn && _images.Count > 0;

        public virtual bool VerifyEnabled => CanVerify && _images.Count > 0;

        public virtual bool LoadVisible => false;

        public virtual bool LoadEnabled => LoadVisible && CanLoad && _images.Count > 0;

        public virtual bool ResetEnabled => CanReset;

        /// <summary>
        /// The enabled operations that are selected.
        /// </summary>
        public ProgrammerOptions Options =>
            (EraseEnabled && EraseSelected ? ProgrammerOptions.Erase : ProgrammerOptions.None) |
            (BurnEnabled && BurnSelected ? ProgrammerOptions.Burn : ProgrammerOptions.None) |
            (VerifyEnabled && VerifySelected ? ProgrammerOptions.Verify : ProgrammerOptions.None) |
            (LoadEnabled && LoadSelected ? ProgrammerOptions.Load : ProgrammerOptions.None) |
            (ResetEnabled && ResetSelected ? ProgrammerOptions.Reset : ProgrammerOptions.None);

        public bool CanExecute => Options != ProgrammerOptions.None;

        #endregion

        public void AddImages(params Image[] images)
        {
            _images.AddRange(images);
            Update();
        }

        public void RemoveImage(Image image)
        {
            _images.Remove(image);
            Update();
        }

        /// <summary>
        /// The defaults stand even while burn and verify are disabled for want of images, so they
        /// apply once images are added; Options leaves out disabled operations.
        /// </summary>
        public void SetDefaultSelection(bool erase, bool burn, bool verify)
        {
            EraseSelected = erase;
            BurnSelected = burn;
            VerifySelected = verify;
            LoadSelected = false;
            ResetSelected = false;
        }

        /// <summary>
        /// Runs the image checks again and clears the selection of operations the chip can't do.
        /// </summary>
        public void Update()
        {
            _errors = _validators.SelectMany(x => x(_images).ToList()).ToList();
            UpdateSelected();
        }

        /// <summary>
        /// Throws when the context does not fit the chip.
        /// </summary>
        protected virtual void InitCheck()
        {
        }

        /// <summary>
        /// Each check gets the image list (it may drop images it refuses) and returns its messages.
        /// </summary>
        protected virtual void InitValidators(List<Func<List<Image>, IEnumerable<string>>> validators)
        {
            validators.Add(ValidateFamily);
        }

        /// <summary>
        /// Burn, verify and load that wait only for images keep their selection (the defaults
        /// among them), as a chip change runs this before any image is added.
        /// </summary>
        protected virtual void UpdateSelected()
        {
            EraseSelected &= EraseEnabled;
            BurnSelected &= CanBurn;
            VerifySelected &= CanVerify;
            LoadSelected &= LoadVisible && CanLoad;
            ResetSelected &= ResetEnabled;
        }

        /// <summary>
        /// Images made for another chip family are refused.
        /// </summary>
        protected IEnumerable<string> ValidateFamily(List<Image> images)
        {
            foreach (var image in images.Where(x => x.Family != default(ChipFamily) && x.Family != Chip.Family))
            {
                yield return $"Image for {image.Family.GetOfficialName()} can not be programmed to {Chip.Family.GetOfficialName()}.";
            }
        }
    }

    /// <summary>
    /// HDBaseT Gen3 chips.
    /// </summary>
    public class Gen3ProgrammingContext : ProgrammingContext
    {
        public Gen3ProgrammingContext(IChip chip, ProtocolType protocol) : base(chip, protocol)
        {
        }
    }

    /// <summary>
    /// Ayalon (Gen1): a burn to bank 1 of a chip with safe burn keeps bank 0, so erase and reset
    /// are not offered with it.
    /// </summary>
    public class AyalonProgrammingContext : ProgrammingContext
    {
        private bool _safeBurn;

        public AyalonProgrammingContext(IChip chip, ProtocolType protocol) : base(chip, protocol)
        {
        }

        public override bool CanErase => !_safeBurn;

        public override bool CanReset => !_safeBurn;

        public void UpdateOperationsForAyalonSafeBurn(bool bank1Selected, bool safeBurnSupported, bool programSelected)
        {
            _safeBurn = bank1Selected && safeBurnSupported && programSelected;
            UpdateSelected();
        }
    }

    /// <summary>
    /// Turns the selected operations and images into the programmer's steps: erase, then burn,
    /// verify and load of each image, then a reset.
    /// </summary>
    public class ProgrammingOperationBuilder
    {
        private readonly Chip _chip;
        private readonly ProgrammerOptions _options;
        private readonly ProgrammingConfig _config;

        public ProgrammingOperationBuilder(Chip chip, ProgrammerOptions options, ProgrammingConfig config)
        {
            _chip = chip;
            _options = options;
            _config = config ?? ProgrammingConfig.Default;
        }

        public ProgrammingOperation[] CreateOperations(IEnumerable<Image> images)
        {
            images = images.ToArray();
            var operations = new List<ProgrammingOperation>();

            if (_options.HasFlag(ProgrammerOptions.Erase))
                operations.Add(new EraseFullOperation(_chip, _config));

            foreach (var image in images)
            {
                if (_options.HasFlag(ProgrammerOptions.Burn))
                    operations.Add(CreateBurn(image));
                if (_options.HasFlag(ProgrammerOptions.Verify))
                    operations.Add(new VerifyOperation(_chip, image, _config));
                if (_options.HasFlag(ProgrammerOptions.Load))
                    operations.Add(image is UptImage upt ? new ConfigureOperation(_chip, upt) : new LoadOperation(_chip, image, _config));
            }

            if (_options.HasFlag(ProgrammerOptions.Reset))
                operations.Add(new ResetOperation(_chip, true, false));

            if (operations.Count == 0)
                throw new InvalidOperationException("No programming operation is selected.");

            return operations.ToArray();
        }

        private ProgrammingOperation CreateBurn(Image image)
        {
            if (_chip.Family == ChipFamily.Ayalon && _chip.SupportsSafeBurn && image is SingleImage single && single.BankNumber == 1)
                return new SafeBurnOperation(_chip, image, _config);
            if (_chip.SupportsFastBurn && _chip.Port?.HasRunningMonitoring != true)
                return new FastBurnOperation(_chip, image, _config);
            return new BurnOperation(_chip, image, _config);
        }
    }

    public class VerifyOperation : ImageOperation
    {
        public VerifyOperation(Chip chip, Image image, ProgrammingConfig config) : base(chip, image, config)
        {
        }

        public override string Name => "Verify";

        protected override void ExecuteInternal()
        {
            Api.Verify(Chip, Image, Progress, CancellationToken);
        }
    }

    /// <summary>
    /// Loads the image to the chip's RAM and runs it.
    /// </summary>
    public class LoadOperation : ImageOperation
    {
        public LoadOperation(Chip chip, Image image, ProgrammingConfig config) : base(chip, image, config)
        {
        }

        public override string Name => "Load";

        protected override void ExecuteInternal()
        {
            Api.Load(Chip, Image, Progress, CancellationToken);
        }
    }
}
