/*
 * Declares the visitor contract for the options pages: one abstract Visit overload per page type,
 * so every visitor must handle all six pages.
 */
namespace ValUE.ViewModels.Options
{
    public abstract class ViewModelVisitor
    {
        public abstract void Visit(OptionsGeneralViewModel vm);
        public abstract void Visit(OptionsCommunicationViewModel vm);
        public abstract void Visit(OptionsLoggingViewModel vm);
        public abstract void Visit(OptionsDataManagementViewModel vm);
        public abstract void Visit(OptionsUptFileNumberMappingsViewModel vm);
        public abstract void Visit(OptionsAdvancedViewModel vm);
    }
}
