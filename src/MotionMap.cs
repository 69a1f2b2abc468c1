using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Maintains motion rectangle information
    /// </summary>
    [DataContract]
    public class MotionMap : IEquatable<MotionMap>, IStreamAdditionalInfo
    {
        public const byte DefaultMacroBlockHeight = 16;

        public const byte DefaultMacroBlockWidth = 16;

        /// <summary>
        /// Constant defining motion blocks as unknown
        /// </summary>
        private const int UndefinedMotionBlocks = -1;

        /// <summary>
        /// A bit array for each bit being cell matching the width*height
        /// </summary>
        private BitArray m_bitArray;

        /// <summary>
        /// Number of block with motion value
        /// </summary>
        private int m_totalMotionBlocks;

        /// <documentation>This type implements IStreamAdditionalInfo and need to be serializable.</documentation>
        [DataMember]
        private List<int> SerializedBitArray
        {
            get
            {
                var length = m_bitArray.Length;
                // Rounds the bit count up to whole 32-bit ints, e.g. 40 bits gives 2 ints and 32
                // bits gives 1; an empty array gives 0.
                var signatures = new int[length > 0 ? ((length - 1) / 32) + 1 : 0];
                m_bitArray.CopyTo(signatures, 0);
                return new List<int>(signatures);
            }

            // Deserialized arrays are a multiple of 32 bits long, so they may be longer than Width
            // * Height; counting and rectangle code only read the first Width * Height bits.
            set
            {
                m_bitArray = new BitArray(value.ToArray());
                m_totalMotionBlocks = UndefinedMotionBlocks;
            }
        }

        public StreamAdditionalInfoKind Kind => StreamAdditionalInfoKind.MotionMap;

        /// <summary>
        /// Gets and sets the error returned by the motion detection system.
        /// </summary>
        [DataMember]
        public MotionDetectionError Error { get; set; }

        /// <summary>
        /// Gets or sets the height
        /// </summary>
        [DataMember]
        public int Height { get; set; }

        /// <summary>
        /// Gets the dimensions of a macro-block.
        /// </summary>
        [DataMember]
        public byte MacroBlockHeight { get; set; }

        /// <summary>
        /// Gets the dimensions of a macro-block wide/height.
        /// </summary>
        [DataMember]
        public byte MacroBlockWidth { get; set; }

        /// <summary>
        /// Total number of blocks in the map
        /// </summary>
        public int TotalBlockCount => Width * Height;

        /// <summary>
        /// Returns the number of blocks that have motion value set to true.
        /// </summary>
        public int TotalMotionBlockCount
        {
            get
            {
                // The count is cached and recomputed lazily; every mutator must reset it to
                // UndefinedMotionBlocks or this returns a stale value.
                if (m_totalMotionBlocks == UndefinedMotionBlocks)
                {
                    m_totalMotionBlocks = 0;
                    int numberOfBlocks = TotalBlockCount;
                    for (int blockindex = 0; blockindex < numberOfBlocks; blockindex++)
                    {
                        if (m_bitArray.Get(blockindex))
                        {
                            m_totalMotionBlocks++;
                        }
                    }
                }

                return m_totalMotionBlocks;
            }
        }

        /// <summary>
        /// Returns a reference to the bit array
        /// </summary>
        public BitArray Values
        {
            get { return m_bitArray; }
            protected set { m_bitArray = value; }
        }

        /// <summary>
        /// Number of bit per column
        /// </summary>
        [DataMember]
        public int Width { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public MotionMap()
        {
            Width = 0;
            Height = 0;
            m_totalMotionBlocks = UndefinedMotionBlocks;
            MacroBlockHeight = DefaultMacroBlockHeight;
            MacroBlockWidth = DefaultMacroBlockWidth;
            Error = MotionDetectionError.None;
        }

        /// <summary>
        /// Copy ctor.
        /// </summary>
        /// <param name="motionMapToCopy"> MotionMap to copy</param>
        public MotionMap(MotionMap motionMapToCopy)
        {
            Width = motionMapToCopy.Width;
            Height = motionMapToCopy.Height;
            // Reading the property forces the count to be computed on the source, so the copy
            // starts with a valid cache.
            m_totalMotionBlocks = motionMapToCopy.TotalMotionBlockCount;
            MacroBlockHeight = motionMapToCopy.MacroBlockHeight;
            MacroBlockWidth = motionMapToCopy.MacroBlockWidth;
            m_bitArray = new BitArray(motionMapToCopy.m_bitArray);
            Error = motionMapToCopy.Error;
        }

        /// <summary>
        /// Constructor to setup a specific motion map.
        /// </summary>
        /// <param name="width"> Number of bit per column</param>
        /// <param name="height"> Number of bit per row</param>
        /// <param name="values"> Bit array of motion.</param>
        public MotionMap(int width, int height, BitArray values)
        {
            Width = width;
            Height = height;
            m_totalMotionBlocks = UndefinedMotionBlocks;
            m_bitArray = new BitArray(values);
            Error = MotionDetectionError.None;
        }

        /// <summary>
        /// Constructor to setup a specific motion map.
        /// </summary>
        /// <param name="width"> Number of bit per column.</param>
        /// <param name="height"> Number of bit per row.</param>
        /// <param name="macroBlockWidth"> Width of a macro-block (motion map cell) in pixels.</param>
        /// <param name="macroBlockHeight"> Height of a macro-block (motion map cell) in pixels.</param>
        /// <param name="error"> Error.</param>
        /// <param name="values"> Bit Array of motion.</param>
        public MotionMap(int width, int height, byte macroBlockWidth, byte macroBlockHeight, MotionDetectionError error, BitArray values)
        {
            Width = width;
            Height = height;
            Error = error;
            MacroBlockWidth = macroBlockWidth;
            MacroBlockHeight = macroBlockHeight;
            m_totalMotionBlocks = UndefinedMotionBlocks;
            m_bitArray = new BitArray(values);
        }

        /// <summary>
        /// Add a mv to the current map
        /// </summary>
        /// <param name="x"> x coordinate of mv</param>
        /// <param name="y"> y coordinate of mv</param>
        /// <param name="vx"> x direction of mv</param>
        /// <param name="vy"> y direction of mv</param>
        public void AddVector(int x, int y, float vx, float vy)
        {
            // Equivalent to |vx| + |vy| >= 1, e.g. (0.6, 0.4) sets motion while (0.5, 0.4) does
            // not.
            if ((Math.Abs(vx * 2) + Math.Abs(vy * 2)) >= 2)
            {
                SetMotion(x, y, true);
            }
        }

        /// <summary>
        /// Checks whether two motion maps are equal.
        /// </summary>
        /// <param name="other">Other map to compare to</param>
        /// <returns>Whether the two motion maps are equal</returns>
        public bool Equals(MotionMap other)
        {
            // Error and the cached count are not part of equality, so maps differing only in Error
            // compare equal.
            return Width == other.Width &&
                   Height == other.Height &&
                   MacroBlockHeight == other.MacroBlockHeight &&
                   MacroBlockWidth == other.MacroBlockWidth &&
                   IsBitArrayEqual(other.m_bitArray);
        }

        /// <summary>
        /// Reverse motion
        /// </summary>
        public void Flip()
        {
            // Not inverts in place and returns the same instance, so any BitArray handed out by
            // Values sees the flip.
            m_bitArray = m_bitArray.Not();
            m_totalMotionBlocks = UndefinedMotionBlocks;
        }

        /// <summary>
        /// Return the biggest motion rectangle in the map.
        /// </summary>
        /// <param name="rect"> Resulting rectangle</param>
        public void GetRectangle(out Rect rect)
        {
            // find the biggest motion rectangle in the map
            int firstMotionIndex = -1;
            int lastMotionIndex = -1;
            int leftColumn = int.MaxValue;
            int rightColumn = -1;
            // Scans in row-major order, so firstMotionIndex is the first set cell and
            // lastMotionIndex the last, which bound the rows; the columns are the smallest and
            // largest of any set cell.
            for (int index = 0, numberOfBlocks = TotalBlockCount; index < numberOfBlocks; index++)
            {
                if (m_bitArray.Get(index))
                {
                    if (firstMotionIndex == -1)
                    {
                        firstMotionIndex = index;
                    }

                    lastMotionIndex = index;
                    leftColumn = Math.Min(leftColumn, index % Width);
                    rightColumn = Math.Max(rightColumn, index % Width);
                }
            }

            // With no motion every coordinate stays 0; Width must be non-zero whenever a bit is
            // set or the division throws.
            int x = firstMotionIndex != -1 ? leftColumn : 0;
            int x2 = lastMotionIndex != -1 ? rightColumn : 0;
            int y = firstMotionIndex != -1 ? firstMotionIndex / Width : 0;
            int y2 = lastMotionIndex != -1 ? lastMotionIndex / Width : 0;

            // The rectangle is the bounding box of all motion cells.
            rect = new Rect(new Point(x, y), new Point(x2, y2));
        }

        /// <summary>
        /// Checks to see if the given cell (x,y) is within the motion layout area.
        /// </summary>
        /// <param name="x">The x location of the cell being checked</param>
        /// <param name="y">The y location of the cell being checked</param>
        /// <returns>true if the cell (x,y) is a motion cell, otherwise returns false if the cell was not a motion cell</returns>
        public bool IsMotion(int x, int y)
        {
            // Row-major index; e.g. Width 10, (x 3, y 2) reads bit 23. No bounds check against
            // Width, so x past the row wraps into the next one.
            return m_bitArray.Get((x + (y * Width)));
        }


        /// <summary>
        /// Clear all motion
        /// </summary>
        public void Reset()
        {
            SetAll(false);
        }

        /// <summary>
        /// Set bit on all elements
        /// </summary>
        /// <param name="bit"> Value to set</param>
        public void SetAll(bool bit)
        {
            // The array is null after SetMapDimensions with a zero dimension, and SetAll is then a
            // no-op.
            if (m_bitArray == null)
            {
                return;
            }

            m_bitArray.SetAll(bit);
            m_totalMotionBlocks = UndefinedMotionBlocks;
        }

        /// <summary>
        /// This function sets the dimensions of the motion map.
        /// </summary>
        /// <param name="width">Width of the motion map.</param>
        /// <param name="height">Height of the motion map.</param>
        public void SetMapDimensions(int width, int height)
        {
            // Keeps the current bits when dimensions are unchanged; a real change always discards
            // them.
            if (Width == width && Height == height)
            {
                // No need to reset the whole map if the dimensions are the same.
                return;
            }

            // We don't care to keep the old values, clean it right away.
            m_bitArray = null;

            Width = width;
            Height = height;
            if (Width == 0 || Height == 0)
            {
                return;
            }

            // A fresh BitArray is already all false; Reset additionally invalidates the cached
            // count.
            m_bitArray = new BitArray(TotalBlockCount);
            Reset();
        }

        /// <summary>
        /// Set motion value in the motion map in a specific x,y location
        /// </summary>
        /// <param name="x"> Column index</param>
        /// <param name="y"> Row index</param>
        /// <param name="isMotionOn"> value to set</param>
        public void SetMotion(int x, int y, bool isMotionOn)
        {
            m_bitArray.Set((Width * y) + x, isMotionOn);
            m_totalMotionBlocks = UndefinedMotionBlocks;
        }

        /// <summary>
        /// Set motion value in the motion map
        /// </summary>
        /// <param name="index"> Index of the map</param>
        /// <param name="isMotionOn"> value to set</param>
        public void SetMotion(int index, bool isMotionOn)
        {
            m_bitArray.Set(index, isMotionOn);
            m_totalMotionBlocks = UndefinedMotionBlocks;
        }

        private bool IsBitArrayEqual(BitArray otherArray)
        {
            // Only the first Width * Height bits are compared, as the dimensions already match: a
            // deserialized array is padded to 32 bits, and a map with a zero dimension has none.
            for (int i = 0; i < TotalBlockCount; i++)
            {
                if (m_bitArray.Get(i) != otherArray.Get(i))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
