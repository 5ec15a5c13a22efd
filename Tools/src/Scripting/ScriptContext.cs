/*
 * Collects what a compilation needs besides the sources: the main file's path, used in
 * diagnostics, and the objects injected into each script execution. The With methods return the
 * same context, so calls can be chained.
 */
namespace Tools.Scripting
{
    public class ScriptContext
    {
        public string MainFilePath { get; private set; }

        internal ScriptPropertyCollection Properties { get; } = new ScriptPropertyCollection();

        public ScriptContext WithHostPortChipForm(object host, object port, object chip, object form)
        {
            Properties.AddHost(host);
            Properties.AddPort(port);
            Properties.AddChip(chip);
            Properties[ScriptPropertyCollection.FormName] = form;
            return this;
        }

        public ScriptContext WithMainFilePath(string path)
        {
            MainFilePath = path;
            return this;
        }
    }
}
