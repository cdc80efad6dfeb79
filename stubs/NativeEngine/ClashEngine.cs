// Stands in for the native clash engine behind Tekla.ModelSharingFoundation.Data.Interop's
// ClashCheckInputContainer: it keeps the objects' boxes, their classifications and the pairs of
// classifications not to check. The comparison itself is not done here: a check runs no tests and
// reports no results.
using System.Collections.Generic;
using NativeRuntime;

public static unsafe class ClashEngine
{
    /// <summary>One object to check: its mapping id, classification and box (min x, y, z, max x, y, z).</summary>
    public sealed class InputBox
    {
        public uint Id, Classification;
        public double[] Box;
    }

    public sealed class Input
    {
        public readonly List<InputBox> Boxes = new List<InputBox>();
        public readonly HashSet<ulong> IgnoredPairs = new HashSet<ulong>();
        public readonly Queue<object> Results = new Queue<object>();
    }

    public sealed class Progress
    {
        public volatile bool Running;
        public int TestsTotal, TestsDone;
    }

    public static void* GetClashInputNext(void* pThis) { return Heap.Put(pThis, new Input()); }
    public static void ResetClashInput(void* pThis) { Heap.Release(pThis); }

    public static void AddClashInputBox(void* pThis, uint p0, uint p1, void* p2, void* p3, void* p4, a.ClashCheckResultSink* p5)
    {
        double* box = (double*)p2;
        Heap.Get<Input>(pThis).Boxes.Add(new InputBox { Id = p0, Classification = p1, Box = new[] { box[0], box[1], box[2], box[3], box[4], box[5] } });
    }

    /// <summary>Objects of the two classifications are not checked against each other.</summary>
    public static void SetClashInputRange(void* pThis, uint p0, uint p1)
    {
        Heap.Get<Input>(pThis).IgnoredPairs.Add(((ulong)System.Math.Min(p0, p1) << 32) | System.Math.Max(p0, p1));
    }

    public static void* SetClashProgressCallback(void* pThis, bool p0, void* p1) { return Heap.Put(pThis, new Progress()); }

    /// <summary>Stops the check.</summary>
    public static void ResetClashProgress(void* pThis)
    {
        Progress progress = Heap.Get<Progress>(pThis);
        if (progress != null)
            progress.Running = false;
    }

    /// <summary>Runs the check of the input; no tests are run here, so it is done at once.</summary>
    public static bool Start(void* input, void* progress, bool wait)
    {
        Progress state = Heap.Get<Progress>(progress);
        state.TestsTotal = 0;
        state.TestsDone = 0;
        state.Running = false;
        return true;
    }

    public static bool InProgress(void* progress) { return Heap.Get<Progress>(progress).Running; }
    public static int TestsTotal(void* progress) { return Heap.Get<Progress>(progress).TestsTotal; }
    public static int TestsDone(void* progress) { return Heap.Get<Progress>(progress).TestsDone; }

    /// <summary>The block of the next result, or null when there is none.</summary>
    public static void* NextResult(void* input)
    {
        Input state = Heap.Get<Input>(input);
        return state == null || state.Results.Count == 0 ? null : Heap.Put(Heap.New(8), state.Results.Dequeue());
    }

    public static void ResetClashEntity(void* pThis) { Heap.Delete(pThis); }
    public static int GetClashEntityType(void* pThis) { throw new System.InvalidOperationException("No clash results are made"); }
    public static void* GetClashResult(void* pThis) { throw new System.InvalidOperationException("No clash results are made"); }
    public static void* GetExactMatchResult(void* pThis) { throw new System.InvalidOperationException("No clash results are made"); }
    public static void* GetIsInsideResult(void* pThis) { throw new System.InvalidOperationException("No clash results are made"); }
    public static void* GetMinDistanceResult(void* pThis) { throw new System.InvalidOperationException("No clash results are made"); }
}
