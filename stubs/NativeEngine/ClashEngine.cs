// Stands in for the native clash engine behind Tekla.ModelSharingFoundation.Data.Interop's
// ClashCheckInputContainer: the input, progress and result entity blocks. The boxes are compared by
// BoxClash.BoxClashEngine (stubs/ClashEngine); a result entity hands its result on in the blocks the
// container reads.
using BoxClash;
using NativeRuntime;
using Tekla.Common.Geometry;

public static unsafe class ClashEngine
{
    /// <summary>A result entity; the blocks it hands out live until it is reset.</summary>
    private sealed class Entity : NativeObject
    {
        public BoxClashResult Result;
    }

    private sealed class Progress
    {
        public BoxClashEngine Engine;
    }

    public static void* GetClashInputNext(void* pThis) { return Heap.Put(pThis, new BoxClashEngine()); }

    public static void ResetClashInput(void* pThis)
    {
        BoxClashEngine engine = Heap.Get<BoxClashEngine>(pThis);
        if (engine != null)
            engine.Clear();
        Heap.Release(pThis);
    }

    /// <summary>p2 is the box: min x, y, z, max x, y, z.</summary>
    public static void AddClashInputBox(void* pThis, uint p0, uint p1, void* p2, void* p3, void* p4, a.ClashCheckResultSink* p5)
    {
        double* box = (double*)p2;
        Heap.Get<BoxClashEngine>(pThis).Add(p0, p1, new AxisAlignedBox3(box[0], box[3], box[1], box[4], box[2], box[5]));
    }

    /// <summary>Objects of the two classifications are not checked against each other.</summary>
    public static void SetClashInputRange(void* pThis, uint p0, uint p1) { Heap.Get<BoxClashEngine>(pThis).Skip(p0, p1); }

    public static void* SetClashProgressCallback(void* pThis, bool p0, void* p1) { return Heap.Put(pThis, new Progress()); }

    /// <summary>Stops the check.</summary>
    public static void ResetClashProgress(void* pThis)
    {
        Progress progress = Heap.Get<Progress>(pThis);
        if (progress != null && progress.Engine != null)
            progress.Engine.Cancel();
    }

    public static bool Start(void* input, void* progress, bool wait)
    {
        BoxClashEngine engine = Heap.Get<BoxClashEngine>(input);
        Heap.Get<Progress>(progress).Engine = engine;
        return engine.Start(wait);
    }

    public static bool InProgress(void* progress) { BoxClashEngine engine = Heap.Get<Progress>(progress).Engine; return engine != null && engine.InProgress; }
    public static int TestsTotal(void* progress) { BoxClashEngine engine = Heap.Get<Progress>(progress).Engine; return engine == null ? 0 : engine.TestsTotal; }
    public static int TestsDone(void* progress) { BoxClashEngine engine = Heap.Get<Progress>(progress).Engine; return engine == null ? 0 : engine.TestsDone; }

    /// <summary>The block of the next result, or null when there is none.</summary>
    public static void* NextResult(void* input)
    {
        BoxClashEngine engine = Heap.Get<BoxClashEngine>(input);
        BoxClashResult result = engine == null ? null : engine.PopResult();
        return result == null ? null : Heap.Put(Heap.New(8), new Entity { Result = result });
    }

    public static void ResetClashEntity(void* pThis) { Heap.Delete(pThis); }
    public static int GetClashEntityType(void* pThis) { return (int)Heap.Get<Entity>(pThis).Result.Type; }

    /// <summary>Both objects' mapping ids, the depth, then the two corners of the overlap.</summary>
    public static void* GetClashResult(void* pThis) { return Points(Heap.Get<Entity>(pThis), true); }
    public static void* GetExactMatchResult(void* pThis) { return Ids(Heap.Get<Entity>(pThis)); }
    /// <summary>The containing object's mapping id, then the contained one's.</summary>
    public static void* GetIsInsideResult(void* pThis) { return Ids(Heap.Get<Entity>(pThis)); }
    /// <summary>Both objects' mapping ids, then their nearest points.</summary>
    public static void* GetMinDistanceResult(void* pThis) { return Points(Heap.Get<Entity>(pThis), false); }

    private static void* Ids(Entity entity) { return entity.Keep(new[] { entity.Result.First, entity.Result.Second }); }

    private static void* Points(Entity entity, bool depth)
    {
        BoxClashResult r = entity.Result;
        double ids;
        ((uint*)&ids)[0] = r.First;
        ((uint*)&ids)[1] = r.Second;
        Vector3 p = r.FirstPoint, q = r.SecondPoint;
        return entity.Keep(depth ? new[] { ids, r.Depth, p.X, p.Y, p.Z, q.X, q.Y, q.Z } : new[] { ids, p.X, p.Y, p.Z, q.X, q.Y, q.Z });
    }
}
