/*
 * Presents one bank of a programming image as a bindable row. The constructors derive read-only
 * display values (emptiness, description, firmware, checksum, tooltip) from an optional image. A
 * selectable target bank number reports each change back to the owning programmer view model. The
 * list of possible banks decides whether the view offers a combo box or a plain text box. Two
 * static helpers build the description and tooltip and can be called without an instance.
 */
using System.Collections.Generic;
using System.Linq;
using ValUE.Business;
using Privito.Abstractions;
using Privito.Images;

namespace ValUE.ViewModels
{
   public class ProgrammingBankViewModel : ViewModelBaseExtended
   {   
      #region Constructors

      /// <summary>
      /// Builds a row with no image, such as a header entry: the chained constructor marks it empty
      /// with an "N/A" checksum, then the given text replaces the computed description.
      /// </summary>
      public ProgrammingBankViewModel(ProgrammerViewModel programmer, BankType type, string description)
         : this(programmer, type, null, false, null, Enumerable.Empty<uint>(), string.Empty)
      {
         Description = description;
      }

      public List<uint> PossibleBanks { get; } = new List<uint>();

      public ProgrammingBankViewModel(ProgrammerViewModel programmer, BankType type, uint? number, bool isActive, SingleImage image, IEnumerable<uint> possibleBanks, string additionBankInfo) 
      {
         // Programmer is assigned first because assigning SelectedBank below goes through its
         // setter, which calls back into Programmer.
         Programmer       = programmer;
         IsEmpty          = image == null;
         ImageType        = type;
         IsActive         = isActive;
         Description      = GetBankDescription(type, image);
         Firmware         = image?.Firmware?.ToString();
         BankInfoTooltip  = GetBankTooltip(type, image);
         // A missing image and an empty checksum both yield "N/A"; only a non-empty checksum is
         // formatted.
         Checksum         = (image?.Checksum ?? Privito.Abstractions.Checksum.Empty) != Privito.Abstractions.Checksum.Empty ? (image.Checksum).ToString() : "N/A";
         // A new list is built from the sequence, and a null argument is treated as no possible
         // banks.
         PossibleBanks    = new List<uint>(possibleBanks ?? Enumerable.Empty<uint>());
         SelectedBank     = number;
         _additionBankInfo = additionBankInfo;
         }

      #endregion Constructors

      #region ViewModel Properties

      public ProgrammerViewModel Programmer { get; }
      public bool                IsEmpty    { get; }
      public BankType            ImageType  { get; }
      public bool                IsActive   { get; }
      public string              Description{ get; }
      public string              Firmware   { get; }
      public string              BankInfoTooltip { get; }
      public string              Checksum   { get; }
      uint? _selectedBank     = null;
      string _additionBankInfo = null;
      public uint? SelectedBank
      {
         get { return _selectedBank; }
         set
         {
            // The programmer is notified only when SetProperty returns true.
            if (SetProperty(ref _selectedBank, value))
               Programmer.HandleTargetBankNumberChanged(value.Value);
         }
      }

      /// <summary>
      /// For bank 3 with extra info "(Parent: 1)", this gives "3 (Parent: 1)".
      /// </summary>
      public string BankInfo => $"{SelectedBank} {_additionBankInfo ?? string.Empty}";                          

      bool _isSelectEnabled = false;
      public bool IsSelectEnabled
      {
         get { return _isSelectEnabled; }
         set { SetProperty(ref _isSelectEnabled, value); }
      }

      /// <summary>
      /// Exactly one of these two is true, so the view shows either a combo box of possible banks
      /// or a text box.
      /// </summary>
      public bool IsBankComboBoxVisible  => PossibleBanks.Count > 0;
      public bool IsBankTextBoxVisible   => PossibleBanks.Count == 0;
      public bool IsBankInfoTooltipVisible => BankInfoTooltip.Length > 0;

      public string ImageTypeIcon
      {
         get 
         { 
            // ScBankN rows get no icon, ScBankApp1 and ScBankUpdtUboot share one icon, and types
            // not listed fall back to the info icon.
            switch(ImageType)
            {
               case BankType.ScBankUpdtApp:
                   return GuiFramework.ResolveImage("basic.png");
               case BankType.ScBankParams:
                   return GuiFramework.ResolveImage("updateParameters.png");
               case BankType.ScBankApp1:
                   return GuiFramework.ResolveImage("HD-icon.png");
               case BankType.ScBankFullD:
                   return GuiFramework.ResolveImage("fulld.png");
               case BankType.ScBankUpdtUboot:
                   return GuiFramework.ResolveImage("HD-icon.png");
               case BankType.ScBankN:
                   return string.Empty;
               default:
                   return GuiFramework.ResolveImage("info.png");
            }
         }
      }

      #endregion ViewModel Properties
      #region Public Functions
      public static string GetBankDescription(BankType type, SingleImage image)
      {
         var bankDescription = type.GetOfficialName();

         if (image is Gen3UptImage upt && upt.Family.SupportsUptFileNumber())
         {
            bankDescription = $"{bankDescription} [{upt.UptFileNumber.Setup}.{upt.UptFileNumber.Board}.{upt.UptFileNumber.Device}.{upt.UptFileNumber.FileVersion}]";
         }

         return bankDescription;
      }

      public static string GetBankTooltip(BankType type, SingleImage image)
      {
         // Stays empty for every other image, so IsBankInfoTooltipVisible is false for those rows.
         var bankTooltip = string.Empty;
         if (image is Gen3UptImage upt && upt.Family.SupportsUptFileNumber())
         {
            bankTooltip = ImageDetailsFormatter.FormatTooltip(type, upt.Family, upt.UptFileNumber);
         }

         return bankTooltip;
      }
      #endregion
   }
}
