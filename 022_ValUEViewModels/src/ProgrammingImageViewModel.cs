/*
 * Wraps one loaded image for the programming view by expanding it into bank rows and tracking its
 * programming progress. The constructor subscribes to progress events for this image, then builds
 * the rows once. The row layout depends on the image kind: multi-bank flash images, multi-image
 * containers, or single images with candidate target banks. Before programming,
 * GetProgrammingImage copies the first row's chosen bank into the image. File location and size
 * strings are derived on each read, and instances sort by bank number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValUE.Business;
using Privito.Abstractions;
using Privito.Images;
using Tools.Common;
using Privito.Common.PubSubEvents;
using System.Text;

namespace ValUE.ViewModels
{
   public class ProgrammingImageViewModel : ViewModelBaseExtended, IComparable<ProgrammingImageViewModel>
   {
      #region Constructors

      public ProgrammingImageViewModel(ProgrammerViewModel programmer, Image image)
      {
         Programmer = programmer;
         Image = image;

         // Only events carrying this instance's Image are handled. Programmer and Image are
         // assigned first because both this filter and Init use them.
         EventAggregator.Subscribe<ChipProgrammingProgressChangedEvent>(e => e.Image == Image, e => HandleProgressChanged(e.OperationProgress, e.OperationName));

         Init();
      }
      private void Init()
      {
         if (Image is Gen3MultipleImage multiple)
         {
            // These header rows use the description-only constructor, so they are empty and carry
            // no bank number.
            if (multiple.HasRomFw)
            {
               Banks.Add(new ProgrammingBankViewModel(Programmer, BankType.ScBankN, "ROM FW"));
            }

            Banks.Add(new ProgrammingBankViewModel(Programmer, BankType.ScBankN, "Flash Header"));

            var flashHeader           = (Image as Gen3MultipleImage).FlashHeaderImage;
            BankInfo[] flashHeaderBanks = flashHeader.Banks.ToArray();
            var activeBanksIndexes    = flashHeader.ActiveHeader.ActiveBanksIndexes.ToArray();
            // Header banks are indexed from zero by position, while images and active-bank lists
            // use numbers starting at 1. For example, index 0 matches the image with BankNumber 1
            // and is active if 1 is listed. A bank with no image becomes an empty row, and two
            // images with the same number make SingleOrDefault throw.
            for (uint index = 0; index < flashHeaderBanks.Length; index++)
            {
               var bankNumberPlusOne = index + 1;
               var bank = flashHeaderBanks[index];
               var image = multiple.Images.SingleOrDefault(x => x.BankNumber == bankNumberPlusOne);
               var isActive = activeBanksIndexes.Contains(bankNumberPlusOne);

               // Builds text such as "(Parent: 2; Role: Master)". The Role part appears only when
               // shared-flash info exists, and it stays "N/A" without additional info. A bank
               // listed as both master and slave reports Master, because that list is checked
               // first.
               var additionBankInfo = new StringBuilder();
               if (bank.Type.CanHaveParentBank())
               {
                  additionBankInfo.Append($"(Parent: {bank.ParentBankNumber}");
                  if (flashHeader.SharedFlashInfoExists)
                  {
                     var uptRole = "N/A";
                         if (flashHeader.AdditionalInfoExists)
                         {
                             if (flashHeader.SharedFlashMasterUptBanks.Contains(bankNumberPlusOne))
                             {
                                 uptRole = "Master";
                             }
                             else if (flashHeader.SharedFlashSlaveUptBanks.Contains(bankNumberPlusOne))
                             {
                                 uptRole = "Slave";
                             }
                         }
                     additionBankInfo.Append("; Role: " + uptRole);
                  }

                  additionBankInfo.Append(")");
               }

               // No possible banks are passed, so these rows show their number in a text box
               // instead of a combo box.
               Banks.Add(new ProgrammingBankViewModel(Programmer,
                                                      bank.Type,
                                                      bank.Number,
                                                      isActive,
                                                      image,
                                                      Enumerable.Empty<uint>(),
                                                      additionBankInfo.ToString()));
              }
            }
            else if (Image is DanMultipleImage danMultiple)
            {
               // Adds one inactive row per contained image, in container order.
               foreach (var img in danMultiple.Images)
               {
                  Banks.Add(new ProgrammingBankViewModel(Programmer,
                                                         img.BankType,
                                                         img.BankNumber,
                                                         false,
                                                         img,
                                                         Enumerable.Empty<uint>(),
                                                         string.Empty));
               }
            }
            else if (Image is SingleImage image)
            {
               // Netsilicon images may target bank 0 or 1, and HdbtGen3 families may target any
               // device bank of the same type. Every other family gets an empty list, which makes
               // the row use a text box.
               var possibleTargetBanks = new List<uint>();

               if (image.Family == ChipFamily.Netsilicon)
               {
                  possibleTargetBanks = new List<uint> { 0, 1 };
               }
               else if (image.Family.IsHdbtGen3())
               {
                  possibleTargetBanks = Programmer.DeviceImages
                     .Where(x => x.Bank.Type == image.BankType)
                     .Select(x => x.BankNumber)
                     .ToList();
               }

               Banks.Add(new ProgrammingBankViewModel(Programmer,
                                                      image.BankType,
                                                      image.BankNumber,
                                                      false,
                                                      image,
                                                      possibleTargetBanks,
                                                      string.Empty));
            }
      }
      #endregion Constructors

      #region ViewModel Properties
      public ProgrammerViewModel                Programmer  { get; }
      public Image                              Image       { get; }
      public List<ProgrammingBankViewModel>     Banks       { get; } = new List<ProgrammingBankViewModel>();
      ProgressItem _progress = new ProgressItem();
      public ProgressItem Progress
      {
         get { return _progress; }
         set { SetProperty(ref _progress, value); }
      }
      /// <summary>
      /// Guarantees a trailing backslash: "C:\img\a.bin" gives "C:\img\", while "C:\a.bin" gives
      /// "C:\" unchanged.
      /// </summary>
      public string FilePath => System.IO.Path.GetDirectoryName(Image.FilePath).EndsWith("\\") ?
                                System.IO.Path.GetDirectoryName(Image.FilePath) :
                                System.IO.Path.GetDirectoryName(Image.FilePath) + "\\";
      public string FileName => System.IO.Path.GetFileName(Image.FilePath);
      /// <summary>
      /// A zero size is shown as "1KB"; any other size is printed as a plain integer with "KB"
      /// appended.
      /// </summary>
      public string FileSize => Image.FileSize != 0 ? (Image.FileSize.ToString("D") + "KB") : "1KB";
      #endregion ViewModel Properties

      #region Public

      public Image GetProgrammingImage()
      {
         // Ayalon, Gen3 and Gen3Upt images take the first row's selected bank before being
         // returned; other image kinds are returned as they are.
         switch (Image)
         {
            case AyalonImage ayalon:
               ayalon.SetBank((uint)Banks.First().SelectedBank);
               break;
            case Gen3Image gen3:
               gen3.SetBank((uint)Banks.First().SelectedBank);
               break;
            case Gen3UptImage gen3Upt:
               gen3Upt.SetBank((uint)Banks.First().SelectedBank);
               break;
         }

         return Image;
      }
      public void SetBankSelectEnabled(bool isEnabled)
      {
         Banks.ForEach(x => x.IsSelectEnabled = isEnabled);
      }

      public void HandleProgressChanged(int progress, string name)
      {
         // Exactly 100 marks success, and any other value, for example 42, keeps the default
         // state. A new item is built each time rather than mutating the current one.
         Progress = progress != 100
            ? new ProgressItem { Progress = progress, Name = name, OperationState = OperationProgressStates.Default }
            : new ProgressItem { Progress = progress, Name = name, OperationState = OperationProgressStates.Success };
      }

      #endregion Public Functions
      #region Sort
      public int CompareTo(ProgrammingImageViewModel other)
      {
         // Images that are not SingleImage sort as bank 0.
         var thisNumber = ((Image as SingleImage)?.BankNumber) ?? 0;
         var otherNumber = ((other.Image as SingleImage)?.BankNumber) ?? 0;
         return thisNumber.CompareTo(otherNumber);
      }
      #endregion
   }
}
