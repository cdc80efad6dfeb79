/*
 * Serializable board information holding an image with its size and a set of brightness, position,
 * exposure and edge values, plus two auto-mode flags. It reports itself as Type.Fcb through the
 * base class's GetInformationType override.
 */
using System;
using System.Drawing;

namespace Gardenor.Client.Reviewer.Structure
{
    /// <summary>
    /// Serialization also needs the BoardInformation base type to carry this attribute, because
    /// SerializableAttribute is not inherited.
    /// </summary>
    [Serializable]
    public class FcbInformation : BoardInformation
    {
        public Size ImageSize;

        public byte[] ImageArray;
        
        public byte CurrentState;

        public byte[] ActiveBrightness;

        public byte[] ReferenceBrightness;

        public byte[] ActivePositionAndWidth;

        public byte[] TouchCode;

        public UInt16 StartRow;

        public byte DefaultExposure;

        public byte CurrentExposure;

        public UInt16 LeftEdge;

        public UInt16 RightEdge;

        public bool IsAutoExposure;

        public bool IsAutoActivePosition;

        public override Type GetInformationType()
        {
            return Type.Fcb;
        }
    }
}
