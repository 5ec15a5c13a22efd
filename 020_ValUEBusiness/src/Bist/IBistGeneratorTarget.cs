/*
 * Internal contract for a BIST generator: load or apply configuration, set enabled, read samples.
 */
namespace ValUE.Business.Bist
{
    interface IBistGeneratorTarget
    {        
        BistGeneratorConfig LoadConfig();
        bool ApplyConfig(BistGeneratorConfig config);
        void ApplyEnabled(bool enabled);
        BistGeneratorSample GetSample();
    }
}
