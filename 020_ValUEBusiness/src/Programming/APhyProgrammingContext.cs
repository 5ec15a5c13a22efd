/*
 * Narrows the Gen3 programming context for A-PHY chips. Which actions are shown and allowed
 * depends on the chip family and on whether the first loaded image is single or multiple.
 * InitCheck rejects chips outside the A-PHY family, and an extra validator drops UPT images with
 * one message per image. UpdateSelected turns on loading when a single image is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Images;
using Privito.Discovering;

namespace ValUE.Business.Programming
{
    public class APhyProgrammingContext : Gen3ProgrammingContext
    {
        public APhyProgrammingContext(IChip chip, ProtocolType protocol)
            : base(chip, protocol)
        { }

        public bool IsVa7044 => Chip.Family == ChipFamily.A_PHY_VA7044;

        public bool IsVa7031B0 => Chip.IsVa7031B0();

        public bool IsSingle => _images.FirstOrDefault()?.IsSingle == true;

        /// <summary>
        /// With no images the null result compares unequal to false, so this is true; the same
        /// holds for IsMultipleOrEmpty.
        /// </summary>
        public bool IsSingleOrEmpty => _images.FirstOrDefault()?.IsSingle != false;

        public bool IsMultipleOrEmpty => _images.FirstOrDefault()?.IsMultiple != false;

        public override bool LoadVisible => IsVa7044 || IsVa7031B0;

        public override bool EraseEnabled => CanErase;

        public override bool BurnEnabled => CanBurn;

        public override bool VerifyEnabled => CanVerify;

        public override bool ResetEnabled => CanReset;

        public override bool CanErase => IsVa7044 && IsMultipleOrEmpty;

        public override bool CanBurn => IsMultipleOrEmpty;

        public override bool CanVerify => IsMultipleOrEmpty;

        public override bool CanLoad => IsVa7031B0 || IsSingleOrEmpty;

        public override bool CanReset => false;

        protected override void InitCheck()
        {
            if (!Chip.Family.IsAPhy())
                throw new ArgumentException($"A-PHY chip expected. Actual: {Chip.Family}.");
        }
        
        protected override void InitValidators(List<Func<List<Image>, IEnumerable<string>>> validators)
        {
            base.InitValidators(validators);

            validators.Add(ValidateFirmware);
        }

        /// <summary>
        /// Removes UPT images from the caller's list while looping over a copy, so the removal does
        /// not break the loop. Because the method is lazy, nothing is removed until the result is
        /// enumerated.
        /// </summary>
        protected IEnumerable<string> ValidateFirmware(List<Image> images)
        {
            foreach (var image in images.ToArray())
            {
                if (image is UptImage)
                {
                    images.Remove(image);

                    yield return "UPT images are not supported";
                }
            }
        }
        
        protected override void UpdateSelected()
        {
            base.UpdateSelected();

            if (IsSingle)
                LoadSelected = true;
        }
    }
}
