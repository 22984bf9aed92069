// 替身（stand-in）：z440.atl.core 包（程序集 ATL，命名空间 ATL、ATL.AudioData）的 PictureInfo 与 MetaDataIOFactory.TagType。
using System;
using ATL.AudioData;

namespace ATL
{
    /// <summary>
    /// 嵌入在音频文件标签中的图片
    /// </summary>
    public class PictureInfo
    {
        /// <summary>图片用途</summary>
        public enum PIC_TYPE
        {
            /// <summary>通用图片（写入文件时作为封面）</summary>
            Generic,
        }

        internal PictureInfo(byte[] data, TagLib.PictureType nativeType)
        {
            PictureData = data;
            NativeType = nativeType;
        }

        /// <summary>图片文件的字节</summary>
        public byte[] PictureData { get; }

        /// <summary>在 TagLib 中的图片类型（从文件读出的图片保持原类型）</summary>
        internal TagLib.PictureType NativeType { get; }

        /// <summary>
        /// 由图片文件的字节创建
        /// </summary>
        public static PictureInfo fromBinaryData(byte[] data, PIC_TYPE picType = PIC_TYPE.Generic,
            MetaDataIOFactory.TagType tagType = MetaDataIOFactory.TagType.ANY)
        {
            if (data == null || data.Length == 0)
                throw new ArgumentException("图片数据为空", nameof(data));
            // picType and tagType are ignored in this stub, so every picture becomes a TagLib
            // front cover, whereas ATL records the given picture type on the PictureInfo.
            return new PictureInfo(data, TagLib.PictureType.FrontCover);
        }

        internal TagLib.IPicture ToTagLib() =>
            new TagLib.Picture(new TagLib.ByteVector(PictureData)) { Type = NativeType };
    }
}

namespace ATL.AudioData
{
    /// <summary>
    /// 标签类型
    /// </summary>
    public static class MetaDataIOFactory
    {
        /// <summary>标签类型</summary>
        public enum TagType
        {
            /// <summary>任意（文件已有的标签）</summary>
            ANY,
        }
    }
}
