using System.IO;
using log4net.ObjectRenderer;

namespace Tools.Log4Net
{
    /// <summary>
    /// Base of the renderers put in a repository's RendererMap for one message type. A derived
    /// class returns null for objects it does not handle; those get log4net's default rendering.
    /// </summary>
    public abstract class Log4NetObjectRenderer : IObjectRenderer
    {
        public void RenderObject(RendererMap rendererMap, object obj, TextWriter writer)
        {
            var text = RenderObject(obj);
            if (text != null)
            {
                writer.Write(text);
            }
            else
            {
                RendererMap.DefaultRenderer.RenderObject(rendererMap, obj, writer);
            }
        }

        protected abstract string RenderObject(object obj);
    }
}
