// Stands in for the native clash engine that 011 ClashCheckInputContainer hands its input to (clash input boxes,
// class ranges to skip, start, progress, cancel and the result entities). It compares axis-aligned boxes only.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.Data.Analysis;

namespace Tekla.ClashEngine
{
    /// <summary>
    /// Tests every pair of added boxes whose classes are not skipped and queues one result per pair: ExactMatch,
    /// IsInside, CutThrough, Clash (overlap; touching gives depth 0), MinimumDistance (apart by less than
    /// ClearanceRange); FailedSolid for a box without volume. Lengths are in the units of the boxes.
    /// </summary>
    public sealed class ClashEngine
    {
        private const double Epsilon = 1e-6;
        private readonly List<Item> items = new List<Item>();
        private readonly HashSet<ulong> skipped = new HashSet<ulong>();
        private readonly ConcurrentQueue<object> results = new ConcurrentQueue<object>();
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

        public void Add(object entity, uint classification, AxisAlignedBox3 box)
        {
            items.Add(new Item { Entity = entity, Class = classification, Box = box, Index = items.Count });
        }

        /// <summary>Adds a box given in model coordinates, placed by the model's transform.</summary>
        public void Add(object entity, uint classification, AxisAlignedBox3 box, AffineTransform3 placement)
        {
            Vector3 min = Vector3.MaxValue, max = -Vector3.MaxValue;
            for (int corner = 0; corner < 8; corner++)
            {
                var p = placement.Origin + placement.Scale * (placement.AxisX * ((corner & 1) == 0 ? box.MinX : box.MaxX)
                    + placement.AxisY * ((corner & 2) == 0 ? box.MinY : box.MaxY) + placement.AxisZ * ((corner & 4) == 0 ? box.MinZ : box.MaxZ));
                min = new Vector3(Math.Min(min.X, p.X), Math.Min(min.Y, p.Y), Math.Min(min.Z, p.Z));
                max = new Vector3(Math.Max(max.X, p.X), Math.Max(max.Y, p.Y), Math.Max(max.Z, p.Z));
            }
            Add(entity, classification, new AxisAlignedBox3(min, max));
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

        /// <summary>Starts the check on a worker thread; with <paramref name="wait"/> it returns when the check is done.</summary>
        public bool Start(bool wait)
        {
            if (IsRunning)
            {
                return false;
            }

            var boxes = new List<Item>();
            foreach (var item in items)
            {
                var box = item.Box;
                if (box.MaxX - box.MinX > 0 && box.MaxY - box.MinY > 0 && box.MaxZ - box.MinZ > 0)
                {
                    boxes.Add(item);
                }
                else
                {
                    results.Enqueue(new FailedSolid(item.Entity, "The object has no solid.", null));
                }
            }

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

            object result;
            while (results.TryDequeue(out result))
            {
            }

            return inProgress;
        }

        /// <summary>The next result (one of the Data.Analysis classes), or null when none waits.</summary>
        public object PopResult()
        {
            object result;
            return results.TryDequeue(out result) ? result : null;
        }

        private void Sweep(List<Item> boxes, double range, Action<Item, Item> test)
        {
            for (int i = 0; i < boxes.Count && !cancelled; i++)
            {
                for (int j = i + 1; j < boxes.Count && boxes[j].Box.MinX <= boxes[i].Box.MaxX + range && !cancelled; j++)
                {
                    // An object given in two classes is not tested against itself.
                    if (!skipped.Contains(Key(boxes[i].Class, boxes[j].Class)) && !ReferenceEquals(boxes[i].Entity, boxes[j].Entity))
                    {
                        test(boxes[i], boxes[j]);
                    }
                }
            }
        }

        private static object Test(Item first, Item second, double range)
        {
            AxisAlignedBox3 a = first.Box, b = second.Box;
            var low = new Vector3(Math.Max(a.MinX, b.MinX), Math.Max(a.MinY, b.MinY), Math.Max(a.MinZ, b.MinZ));
            var high = new Vector3(Math.Min(a.MaxX, b.MaxX), Math.Min(a.MaxY, b.MaxY), Math.Min(a.MaxZ, b.MaxZ));
            var overlap = high - low;
            if (overlap.X < -Epsilon || overlap.Y < -Epsilon || overlap.Z < -Epsilon)
            {
                var gap = new Segment3(Nearest(a, b), Nearest(b, a));
                return gap.Extent * 2 < range ? new MinimumDistance(first.Entity, second.Entity, gap) : null;
            }

            var segments = new[] { new Segment3(low, high) };
            int aSpans = Spans(a, b), bSpans = Spans(b, a);
            if (aSpans == 7 && bSpans == 7)
            {
                return new ExactMatch(first.Entity, second.Entity);
            }

            if (aSpans == 7 || bSpans == 7)
            {
                return aSpans == 7 ? new IsInside(first.Entity, second.Entity) : new IsInside(second.Entity, first.Entity);
            }

            if ((aSpans | bSpans) == 7)
            {
                // Each axis is spanned by one of the two, like a pipe through a wall: the smaller one cuts through.
                return Volume(a) <= Volume(b)
                    ? new CutThrough(first.Entity, second.Entity, segments)
                    : new CutThrough(second.Entity, first.Entity, segments);
            }

            var depth = Math.Max(0, Math.Min(overlap.X, Math.Min(overlap.Y, overlap.Z)));
            return new Clash(first.Entity, second.Entity, depth, new PositionVector(low), new PositionVector(high), segments);
        }

        /// <summary>Bit per axis (1 x, 2 y, 4 z) where <paramref name="a"/> reaches over the whole of <paramref name="b"/>.</summary>
        private static int Spans(AxisAlignedBox3 a, AxisAlignedBox3 b)
        {
            return (a.MinX <= b.MinX + Epsilon && a.MaxX >= b.MaxX - Epsilon ? 1 : 0)
                | (a.MinY <= b.MinY + Epsilon && a.MaxY >= b.MaxY - Epsilon ? 2 : 0)
                | (a.MinZ <= b.MinZ + Epsilon && a.MaxZ >= b.MaxZ - Epsilon ? 4 : 0);
        }

        private static double Volume(AxisAlignedBox3 box)
        {
            return box.ExtentX * box.ExtentY * box.ExtentZ;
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
            public object Entity;
            public uint Class;
            public AxisAlignedBox3 Box;
            public int Index;
        }
    }
}
