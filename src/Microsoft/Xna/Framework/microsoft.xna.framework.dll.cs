/*
 * Declares the enumerations and a few interfaces of the XNA framework namespaces for core types,
 * audio, graphics, packed vectors, input, touch and media. Only type shapes and numeric values
 * appear here, with no behavior. Several enums give explicit values that are not in declaration
 * order, and the bit-valued ones carry the Flags attribute so members combine with bitwise OR.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// High, Low, Critical, Charging and NoSystemBattery are bits 1, 2, 4, 8 and 128; Unknown is
    /// 255, every bit of a byte, so HasFlag on Unknown is true for each of them.
    /// </summary>
    [Flags]
    public enum BatteryChargeStatus
    {
        Charging = 8, Critical = 4, High = 1, Low = 2, NoSystemBattery = 128, Unknown = 255
    }
    public enum ContainmentType
    {
        Disjoint, Contains, Intersects
    }

    public enum CurveContinuity
    {
        Smooth,
        Step
    }
    public enum CurveLoopType
    {
        Constant,
        Cycle,
        CycleOffset,
        Oscillate,
        Linear
    }
    public enum CurveTangent
    {
        Flat,
        Linear,
        Smooth
    }
    public enum DisplayOrientation
    {
        Default = 0,
        LandscapeLeft = 1,
        LandscapeRight = 2,
        Portrait = 3
    }
    public enum PlaneIntersectionType
    {
        Front,
        Back,
        Intersecting
    }
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }
    public enum PowerLineStatus
    {
        Offline,
        Online,
        Unknown
    }
    public enum TargetPlatform
    {
        Unknown,
        Windows,
        Xbox360,
        Zune
    }
}
namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState
    {
        Stopped,
        Playing
    }
}
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Subtract is 2 and ReverseSubtract 3 by counting on from Add = 1; Min is 4 and Max 5 although
    /// declared the other way round.
    /// </summary>
    public enum BlendFunction
    {
        Add = 1,
        Subtract,
        ReverseSubtract,
        Max = 5,
        Min = 4
    }
    /// <summary>
    /// WriteOnly (8) and Points (64) are separate bits, so both can be set at once; None is 0.
    /// </summary>
    [Flags]
    public enum BufferUsage
    {
        None = 0,
        Points = 64,
        WriteOnly = 8
    }
    [Flags]
    public enum ClearOptions
    {
        Target = 1,
        DepthBuffer = 2,
        Stencil = 4
    }

    /// <summary>
    /// All is 15, the OR of Red, Green, Blue and Alpha (1 + 2 + 4 + 8).
    /// </summary>
    [Flags]
    public enum ColorWriteChannels
    {
        None = 0,
        Red = 1,
        Green = 2,
        Blue = 4,
        Alpha = 8,
        All = 15
    }
    public enum CubeMapFace
    {
        PositiveX,
        NegativeX,
        PositiveY,
        NegativeY,
        PositiveZ,
        NegativeZ
    }
    /// <summary>
    /// None starts at 1, so the default 0 of a fresh CullMode field is not a named member.
    /// </summary>
    public enum CullMode
    {
        None = 1,
        CullClockwiseFace,
        CullCounterClockwiseFace
    }
    public enum DeviceType
    {
        Hardware = 1,
        NullReference = 4,
        Reference = 2
    }
    /// <summary>
    /// Values run Point = 1, WireFrame = 2, Solid = 3, not in declaration order, and 0 again has no
    /// name.
    /// </summary>
    public enum FillMode
    {
        Point = 1,
        Solid = 3,
        WireFrame = 2
    }
    public enum FogMode
    {
        None,
        Exponent,
        ExponentSquared,
        Linear
    }
    public enum GraphicsDeviceStatus
    {
        Normal,
        Lost,
        NotReset
    }
    public interface IGetColor
    {
        Color GetColor();
    }
    public interface ISetColor
    {
        void SetColor(Color color);
    }
    public interface IVertexComponents
    {
        Color GetColor();
        Vector3 GetNormal();
        Vector3 GetPosition();
        Vector2 GetTexCoord(int index);
        bool HasColor();
        bool HasNormal();
        bool HasPosition();
        bool HasTexCoord(int index);
        MaterialID MaterialID { get;}
    }
    public interface IVertexType
    {
        VertexDeclaration VertexDeclaration { get;}
    }
    public enum IndexElementSize
    {
        SixteenBits,
        ThirtyTwoBits
    }
    /// <summary>
    /// Immediate is int.MinValue, only the sign bit set; One to Four are 1, 2, 4 and 8.
    /// </summary>
    public enum PresentInterval
    {
        Default = 0,
        Immediate = -2147483648,
        One = 1,
        Four = 8,
        Three = 4,
        Two = 2
    }
    [Flags]
    public enum PresentOptions
    {
        None = 0,
        DeviceClip = 4,
        DiscardDepthStencil = 2,
        Video = 16
    }
    public enum RenderTargetUsage
    {
        DiscardContents,
        PlatformContents,
        PreserveContents
    }
    public enum SaveStateMode
    {
        None,
        SaveState
    }

    /// <summary>
    /// NoOverwrite (4096) and Discard (8192) are distinct bits that can be combined.
    /// </summary>
    [Flags]
    public enum SetDataOptions
    {
        None = 0,
        NoOverwrite = 4096,
        Discard = 8192
    }
    public enum ShaderRegisterSet
    {
        Boolean,
        Int4,
        Float4,
        Sampler
    }

    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }
    /// <summary>
    /// FlipVertically is 256, not 2, so flipping both ways gives 1 | 256 = 257.
    /// </summary>
    [Flags]
    public enum SpriteEffects
    {
        None = 0,
        FlipHorizontally = 1,
        FlipVertically = 256
    }
    public enum SpriteSortMode
    {
        Immediate,
        Deferred,
        Texture,
        BackToFront,
        FrontToBack
    }
    /// <summary>
    /// Default and Discard are both 1, so they are one value and a switch can hold a case for only
    /// one of them.
    /// </summary>
    public enum SwapEffect
    {
        Copy = 3,
        Default = 1,
        Discard = 1,
        Flip = 2
    }
    public enum TextureAddressMode
    {
        Border = 4,
        Clamp = 3,
        Mirror = 2,
        MirrorOnce = 5,
        Wrap = 1
    }
    /// <summary>
    /// Values skip 4 and 5: None 0, Point 1, Linear 2, Anisotropic 3, PyramidalQuad 6, GaussianQuad
    /// 7.
    /// </summary>
    public enum TextureFilter
    {
        Anisotropic = 3,
        GaussianQuad = 7,
        Linear = 2,
        None = 0,
        Point = 1,
        PyramidalQuad = 6
    }
    /// <summary>
    /// Zero to Three are bits 1, 2, 4 and 8, so coordinate index n maps to 1 &lt;&lt; n; for
    /// example Two is 1 &lt;&lt; 2 = 4.
    /// </summary>
    [Flags]
    public enum TextureWrapCoordinates
    {
        None = 0,
        One = 2,
        Three = 8,
        Two = 4,
        Zero = 1
    }
    /// <summary>
    /// UV jumps to 4, so LookUp is 5 and LookUpPresampled 6.
    /// </summary>
    public enum VertexElementMethod
    {
        Default,
        UV = 4,
        LookUp,
        LookUpPresampled
    }
}
namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    public interface IPackedVector
    {
        void PackFromVector4(Vector4 vector);
        Vector4 ToVector4();
    }
    /// <summary>
    /// Adds the packed value itself, typed as TPacked and both readable and writable, on top of the
    /// Vector4 conversions.
    /// </summary>
    public interface IPackedVector<TPacked> : IPackedVector
    {
        TPacked PackedValue { get; set;}
    }
}
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// Released is 0, the default of a fresh field, and Pressed is 1; KeyState below uses the same
    /// numbering for Up and Down.
    /// </summary>
    public enum ButtonState
    {
        Pressed = 1,
        Released = 0
    }
    public enum GamePadDeadZone
    {
        Circular = 2,
        IndependentAxes = 1,
        None = 0
    }
    /// <summary>
    /// BigButtonPad is 768; the others lie between 0 and 8 and are not listed in value order.
    /// </summary>
    public enum GamePadType
    {
        AlternateGuitar = 7,
        ArcadeStick = 3,
        BigButtonPad = 768,
        DancePad = 5,
        DrumKit = 8,
        FlightStick = 4,
        GamePad = 1,
        Guitar = 6,
        Unknown = 0,
        Wheel = 2
    }
    public enum KeyState
    {
        Down = 1,
        Up = 0
    }
}
namespace Microsoft.Xna.Framework.Input.Touch
{
    /// <summary>
    /// Invalid is 0, the value of an uninitialized state.
    /// </summary>
    public enum TouchLocationState
    {
        Invalid,
        Moved,
        Pressed,
        Released
    }
}
namespace Microsoft.Xna.Framework.Media
{
    /// <summary>
    /// Stopped is 0, Playing 1 and Paused 2, listed in reverse order.
    /// </summary>
    public enum MediaState
    {
        Paused = 2,
        Playing = 1,
        Stopped = 0
    }
}
