/*
 * Lets the TypeDescriptor conversion system turn a Stream into a TextureModel and back.
 * ConvertFrom wraps the stream in a new TextureModel. ConvertTo hands back the model's
 * CompressedStream only when IsCompressed is true.
 */
using PELLERIX.Chart.DX.Extensions;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;

namespace PELLERIX.Chart.DX
{
    public sealed class StreamToTextureModelConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(Stream);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(TextureModel);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return value is Stream stream ? new TextureModel(stream) : null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Any other value, or an uncompressed texture, yields null instead of throwing, so
            // callers must check the result.
            return value is TextureModel texture && texture.IsCompressed ? texture.CompressedStream : null as Stream;
        }
    }
}
