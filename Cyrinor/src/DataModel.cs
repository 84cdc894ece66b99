/*
 * Plain data structs: one groups rate, decimation, buffer-size and scale settings; the other
 * bundles an exam type with index, sample, filtered, distance, bookmark and Campione data.
 */
using System;
using System.Collections.Generic;

namespace Cyrinor
{
    public struct DIMENSIONANDTIME
    {
        public int rate;
        public int decimation;
        public int decimationCycle;
        public short displayBufferSize;
        public short filterBufferSize;
        public int threadHeartSleep;
        public double campioniX1mm;
        public double pixelX1mm;
        public double campioniX1pixel;
    }

    public struct BEAN_TASK
    {
        public Enumeration.EXAM_TYPE ExamType;
        public int[] Index;

        /// <summary>
        /// Jagged array, so each inner array may differ in length.
        /// </summary>
        public short[][] Samples;
        public short[] SampleFiltered;

        public double[] Distance;

        public List<int> BookMarks;
        public List<Campione> Campioni;
    }
}
