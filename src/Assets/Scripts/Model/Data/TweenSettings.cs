/*
 * The tween settings that CrateController, DoorControler and ElevatorControler hand to To: each
 * class keeps its constructor arguments under the keys TweenPackage.ParseObject reads, the reserved
 * ones (ease, delay, onComplete) and the member of the target that the value sets.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Model.Data
{
    // A crate's bonus moves back to where the crate stood.
    public class eb<T1, T2> : Dictionary<string, object>
    {
        public eb(T1 localPosition, T2 onComplete) { this["localPosition"] = localPosition; this["onComplete"] = onComplete; }
    }

    // A crate or its shadow flies off.
    public class ec<T1, T2, T3> : Dictionary<string, object>
    {
        public ec(T1 position, T2 delay, T3 onComplete) { this["position"] = position; this["delay"] = delay; this["onComplete"] = onComplete; }
    }

    // The crate sprite is clipped to its broken half.
    public class ed<T1, T2> : Dictionary<string, object>
    {
        public ed(T1 ClipRect, T2 delay) { this["ClipRect"] = ClipRect; this["delay"] = delay; }
    }

    // The crate's shadow sprite is squashed.
    public class ee<T1, T2> : Dictionary<string, object>
    {
        public ee(T1 scale, T2 delay) { this["scale"] = scale; this["delay"] = delay; }
    }

    // The callbacks of a door's or elevator's move.
    public class ef<T1, T2> : Dictionary<string, object>
    {
        public ef(T1 onStart, T2 onComplete) { this["onStart"] = onStart; this["onComplete"] = onComplete; }
    }

    // A door or elevator base moves to its stop.
    public class eg<T1, T2> : Dictionary<string, object>
    {
        public eg(T1 position, T2 ease) { this["position"] = position; this["ease"] = ease; }
    }

    // An elevator's chain sprite takes its new length.
    public class cx<T1, T2, T3> : Dictionary<string, object>
    {
        public cx(T1 dimensions, T2 ease, T3 onComplete) { this["dimensions"] = dimensions; this["ease"] = ease; this["onComplete"] = onComplete; }
    }
}
