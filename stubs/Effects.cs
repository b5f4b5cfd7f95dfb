// Stands in for Paint.NET's API (the host program, which no registry serves):
// the effect base that the plug-in derives from, with the public calls by
// which a host drives it.
using System;
using System.Drawing;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace PaintDotNet.Effects
{
    /// <summary>
    /// Only Configurable is defined in this stub; Paint.NET's EffectFlags has further values.
    /// </summary>
    [Flags]
    public enum EffectFlags
    {
        Configurable = 1
    }

    public class EffectEnvironmentParameters
    {
        public EffectEnvironmentParameters(ColorBgra primaryColor, Surface sourceSurface)
        {
            PrimaryColor = primaryColor;
            SourceSurface = sourceSurface;
        }

        public ColorBgra PrimaryColor { get; }

        public Surface SourceSurface { get; }
    }

    public class PropertyBasedEffectConfigToken
    {
        private readonly PropertyCollection properties;

        public PropertyBasedEffectConfigToken(PropertyCollection properties)
        {
            this.properties = properties;
        }

        public T GetProperty<T>(object propertyName) where T : Property
        {
            return (T)properties[propertyName];
        }
    }

    public abstract class PropertyBasedEffect
    {
        /// <summary>
        /// The flags argument is dropped in this stub, whereas Paint.NET keeps the effect's flags,
        /// such as Configurable, and acts on them.
        /// </summary>
        protected PropertyBasedEffect(string name, Image image, string subMenuName, EffectFlags flags)
        {
            Name = name;
            Image = image;
            SubMenuName = subMenuName;
        }

        public string Name { get; }

        public Image Image { get; }

        public string SubMenuName { get; }

        public EffectEnvironmentParameters EnvironmentParameters { get; set; }

        protected RenderArgs DstArgs { get; private set; }

        protected RenderArgs SrcArgs { get; private set; }

        public PropertyCollection CreatePropertyCollection()
        {
            return OnCreatePropertyCollection();
        }

        public ControlInfo CreateConfigUI(PropertyCollection props)
        {
            return OnCreateConfigUI(props);
        }

        public PropertyCollection CreateWindowProperties()
        {
            PropertyCollection props = new PropertyCollection(new Property[] { new StringProperty(ControlInfoPropertyNames.WindowTitle, Name, 255) });
            OnCustomizeConfigUIWindowProperties(props);
            return props;
        }

        public void SetRenderInfo(PropertyBasedEffectConfigToken token, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            DstArgs = dstArgs;
            SrcArgs = srcArgs;
            OnSetRenderInfo(token, dstArgs, srcArgs);
        }

        public void Render(Rectangle[] rois, int startIndex, int length)
        {
            OnRender(rois, startIndex, length);
        }

        protected static ControlInfo CreateDefaultConfigUI(PropertyCollection props)
        {
            return new ControlInfo(props);
        }

        protected abstract PropertyCollection OnCreatePropertyCollection();

        protected abstract ControlInfo OnCreateConfigUI(PropertyCollection props);

        protected virtual void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
        }

        protected virtual void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
        }

        protected abstract void OnRender(Rectangle[] rois, int startIndex, int length);
    }
}
