/*
 * Defines immutable event payloads for the DX chart layer: a texture view, a 3D transform matrix,
 * a 2D transform matrix, a flag, frame statistics and a generic old/new bound pair. Each payload
 * sets its readonly fields or private-setter properties only in its constructor, so handlers can
 * keep an args object without it changing later.
 */
using SharpDX;
using System;
using PELLERIX.Chart.DX.Utilities;

namespace PELLERIX.Chart.DX
{
    public sealed class Texture2DArgs : EventArgs
    {
        public readonly ShaderResourceViewProxy Texture;
        public Texture2DArgs(ShaderResourceViewProxy texture)
        {
            this.Texture = texture;
        }

        /// <summary>
        /// Lets a handler use the args directly where a ShaderResourceViewProxy is expected;
        /// converting a null args reference throws, since it reads args.Texture.
        /// </summary>
        public static implicit operator ShaderResourceViewProxy(Texture2DArgs args)
        {
            return args.Texture;
        }
    }
    public sealed class TransformArgs : EventArgs
    {
        public readonly Matrix Transform;
        public TransformArgs(Matrix transform)
        {
            this.Transform = transform;
        }

        /// <summary>
        /// The ref overload only avoids a copy at the call; the matrix is still copied into the
        /// readonly field, so later changes to the caller's variable are not seen.
        /// </summary>
        public TransformArgs(ref Matrix transform)
        {
            this.Transform = transform;
        }

        public static implicit operator Matrix(TransformArgs args)
        {
            return args.Transform;
        }
    }
    public sealed class Transform2DArgs : EventArgs
    {
        public readonly Matrix3x2 Transform;
        public Transform2DArgs(Matrix3x2 transform)
        {
            this.Transform = transform;
        }

        public Transform2DArgs(ref Matrix3x2 transform)
        {
            this.Transform = transform;
        }

        public static implicit operator Matrix3x2(Transform2DArgs args)
        {
            return args.Transform;
        }
    }
    public sealed class BoolArgs : EventArgs
    {
        public readonly bool Value;
        public BoolArgs(bool value)
        {
            this.Value = value;
        }
        /// <summary>
        /// Shared instances let callers raise events for either value without allocating; sharing
        /// works because Value is readonly.
        /// </summary>
        public static readonly BoolArgs TrueArgs = new BoolArgs(true);
        public static readonly BoolArgs FalseArgs = new BoolArgs(false);
    }
    public sealed class FrameStatisticsArg : EventArgs
    {
        public readonly double AverageValue;
        public readonly double AverageFrequency;
        public FrameStatisticsArg(double avgValue, double avgFrequency)
        {
            this.AverageValue = avgValue; this.AverageFrequency = avgFrequency;
        }
    }

    /// <summary>
    /// T is restricted to value types, so both bounds are copies taken when the args are built,
    /// even though they are passed by ref.
    /// </summary>
    public sealed class BoundChangeArgs<T> : EventArgs where T : struct
    {
        public T NewBound { get; private set; }
        public T OldBound { get; private set; }
        public BoundChangeArgs(ref T newBound, ref T oldBound)
        {
            this.NewBound = newBound;
            this.OldBound = oldBound;
        }
    }
}
