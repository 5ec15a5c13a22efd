using System.Reflection;

namespace Tools.Scripting
{
    /// <summary>
    /// A compiled script image. Each CreateScript loads its own copy of the assembly, so scripts
    /// made from one compilation share no static state and can be told apart by assembly.
    /// </summary>
    public class ScriptCompilation
    {
        private readonly byte[] _image;
        private readonly byte[] _pdb;
        private readonly string _typeName;
        private readonly ScriptContext _context;

        internal ScriptCompilation(byte[] image, byte[] pdb, string typeName, ScriptContext context)
        {
            _image = image;
            _pdb = pdb;
            _typeName = typeName;
            _context = context;
            DefaultScript = CreateScript();
        }

        public Script DefaultScript { get; }

        public Script CreateScript()
        {
            var assembly = Assembly.Load(_image, _pdb);
            return new Script(assembly.GetType(_typeName, true), _context);
        }
    }
}
