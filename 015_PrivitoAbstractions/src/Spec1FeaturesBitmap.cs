/*
 * Reads a 32-bit value as a feature bitmap laid out by the Spec1 feature list definition, and
 * answers whether a given TAdaptorType is present in it.
 */
namespace Privito.Abstractions
{
    public struct Spec1FeaturesBitmap
    {
        private TAdaptorBitmap _bitmap;

        public Spec1FeaturesBitmap(uint value)
        {
            _bitmap = new TAdaptorBitmap(TAdaptorBitmapDefinition.Spec1FeaturesList, value);
        }

        public bool ContainsType(TAdaptorType type)
        {
            return _bitmap.ContainsType(type);
        }
    }
}
