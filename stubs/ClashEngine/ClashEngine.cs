// Stands in for the comparison done by the native clash engine that Tekla.ModelSharingFoundation.Data.Interop ClashCheckInputContainer hands its
// input to (clash input boxes by mapping id and classification, class pairs not to check, start, progress,
// cancel, result entities). It compares axis-aligned boxes only.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Tekla.Common.Geometry;

namespace BoxClash
{
    /// <summary>The kinds of result, numbered as the engine's result entity types.</summary>
    public enum BoxClashType
    {
        Clash = 1,
        ExactMatch = 4,
        IsInside = 7,
        MinimumDistance = 8
    }

    /// <summary>
    /// One result. Clash: Depth and the corners of the overlap; IsInside: First contains Second;
    /// MinimumDistance: the nearest points of First and Second.
    /// </summary>
    public sealed class BoxClashResult
    {
        public BoxClashType Type;
        public uint First, Second;
        public double Depth;
        public Vector3 FirstPoint, SecondPoint;
    }

    /// <summary>
    /// Tests every pair of added boxes whose classes are not skipped, in a worker thread, and queues one result
    /// per pair: ExactMatch, IsInside, Clash (overlap; touching gives depth 0) or MinimumDistance (apart by less
    /// than ClearanceRange). Boxes without volume are not tested. Lengths are in the units of the boxes.
    /// </summary>
    public sealed class BoxClashEngine
    {
        private const double Epsilon = 1e-6;
        private readonly List<Item> items = new List<Item>();
        private readonly HashSet<ulong> skipped = new HashSet<ulong>();
        private readonly ConcurrentQueue<BoxClashResult> results = new ConcurrentQueue<BoxClashResult>();
        private Task worker;
        private volatile bool cancelled;
        private int testsTotal, testsDone;

        /// <summary>Separated pairs closer than this give a MinimumDistance result.</summary>
        public double ClearanceRange { get; set; } = 1000.0;

        public int TestsTotal { get { return testsTotal; } }

        public int TestsDone { get { return Volatile.Read(ref testsDone); } }

        /// <summary>True while the check runs or its results wait to be popped.</summary>
        public bool InProgress { get { return IsRunning || !results.IsEmpty; } }

        private bool IsRunning { get { return worker != null && !worker.IsCompleted; } }

        public void Add(uint id, uint classification, AxisAlignedBox3 box)
        {
            items.Add(new Item { Id = id, Class = classification, Box = box, Index = items.Count });
        }

        /// <summary>Pairs of these two classes (either way round) are not tested.</summary>
        public void Skip(uint classificationA, uint classificationB)
        {
            skipped.Add(Key(classificationA, classificationB));
        }

        /// <summary>Cancels a check and forgets the input.</summary>
        public void Clear()
        {
            Cancel();
            items.Clear();
            skipped.Clear();
        }

        /// <summary>Starts the check; with <paramref name="wait"/> it returns when the check is done.</summary>
        public bool Start(bool wait)
        {
            if (IsRunning)
            {
                return false;
            }

            var boxes = items.FindAll(i => i.Box.MaxX - i.Box.MinX > 0 && i.Box.MaxY - i.Box.MinY > 0 && i.Box.MaxZ - i.Box.MinZ > 0);
            boxes.Sort((a, b) => a.Box.MinX.CompareTo(b.Box.MinX));
            var range = ClearanceRange;
            var total = 0;
            Sweep(boxes, range, (a, b) => total++);
            testsTotal = total;
            testsDone = 0;
            cancelled = false;
            worker = Task.Run(() => Sweep(boxes, range, (a, b) =>
            {
                var result = a.Index < b.Index ? Test(a, b, range) : Test(b, a, range);
                if (result != null)
                {
                    results.Enqueue(result);
                }

                Interlocked.Increment(ref testsDone);
            }));
            if (wait)
            {
                worker.Wait();
            }

            return true;
        }

        /// <summary>Stops a running check and drops the results not yet popped; false when no check was in progress.</summary>
        public bool Cancel()
        {
            var inProgress = InProgress;
            cancelled = true;
            if (worker != null)
            {
                worker.Wait();
            }

            BoxClashResult result;
            while (results.TryDequeue(out result))
            {
            }

            return inProgress;
        }

        /// <summary>The next result, or null when none waits.</summary>
        public BoxClashResult PopResult()
        {
            BoxClashResult result;
            return results.TryDequeue(out result) ? result : null;
        }

        private void Sweep(List<Item> boxes, double range, Action<Item, Item> test)
        {
            for (int i = 0; i < boxes.Count && !cancelled; i++)
            {
                for (int j = i + 1; j < boxes.Count && boxes[j].Box.MinX <= boxes[i].Box.MaxX + range && !cancelled; j++)
                {
                    if (!skipped.Contains(Key(boxes[i].Class, boxes[j].Class)))
                    {
                        test(boxes[i], boxes[j]);
                    }
                }
            }
        }

        private static BoxClashResult Test(Item first, Item second, double range)
        {
            AxisAlignedBox3 a = first.Box, b = second.Box;
            var result = new BoxClashResult { First = first.Id, Second = second.Id };
            result.FirstPoint = new Vector3(Math.Max(a.MinX, b.MinX), Math.Max(a.MinY, b.MinY), Math.Max(a.MinZ, b.MinZ));
            result.SecondPoint = new Vector3(Math.Min(a.MaxX, b.MaxX), Math.Min(a.MaxY, b.MaxY), Math.Min(a.MaxZ, b.MaxZ));
            var overlap = result.SecondPoint - result.FirstPoint;
            if (overlap.X < -Epsilon || overlap.Y < -Epsilon || overlap.Z < -Epsilon)
            {
                result.Type = BoxClashType.MinimumDistance;
                result.FirstPoint = Nearest(a, b);
                result.SecondPoint = Nearest(b, a);
                return (result.SecondPoint - result.FirstPoint).Length < range ? result : null;
            }

            bool aCovers = Covers(a, b), bCovers = Covers(b, a);
            if (aCovers || bCovers)
            {
                result.Type = aCovers && bCovers ? BoxClashType.ExactMatch : BoxClashType.IsInside;
                if (!aCovers)
                {
                    result.First = second.Id;
                    result.Second = first.Id;
                }

                return result;
            }

            result.Type = BoxClashType.Clash;
            result.Depth = Math.Max(0, Math.Min(overlap.X, Math.Min(overlap.Y, overlap.Z)));
            return result;
        }

        /// <summary>Whether <paramref name="a"/> reaches over the whole of <paramref name="b"/>.</summary>
        private static bool Covers(AxisAlignedBox3 a, AxisAlignedBox3 b)
        {
            return a.MinX <= b.MinX + Epsilon && a.MaxX >= b.MaxX - Epsilon && a.MinY <= b.MinY + Epsilon
                && a.MaxY >= b.MaxY - Epsilon && a.MinZ <= b.MinZ + Epsilon && a.MaxZ >= b.MaxZ - Epsilon;
        }

        /// <summary>The point of <paramref name="a"/> nearest to <paramref name="b"/>.</summary>
        private static Vector3 Nearest(AxisAlignedBox3 a, AxisAlignedBox3 b)
        {
            return new Vector3(Nearest(a.MinX, a.MaxX, b.MinX, b.MaxX), Nearest(a.MinY, a.MaxY, b.MinY, b.MaxY), Nearest(a.MinZ, a.MaxZ, b.MinZ, b.MaxZ));
        }

        private static double Nearest(double aMin, double aMax, double bMin, double bMax)
        {
            return aMax < bMin ? aMax : bMax < aMin ? aMin : (Math.Max(aMin, bMin) + Math.Min(aMax, bMax)) / 2;
        }

        private static ulong Key(uint a, uint b)
        {
            return a < b ? ((ulong)a << 32) | b : ((ulong)b << 32) | a;
        }

        private sealed class Item
        {
            public uint Id, Class;
            public AxisAlignedBox3 Box;
            public int Index;
        }
    }
}
