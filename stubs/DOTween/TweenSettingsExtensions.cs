// Stand-in for DOTween 1.2 (DG.Tweening.TweenSettingsExtensions): the settings and sequence building the game calls.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.easeType = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        /// <summary>
        /// Only restart loops exist here, while DOTween's SetLoops also takes a LoopType such as
        /// Yoyo or Incremental.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.DoInsert(s.duration, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.DoInsert(s.lastInsertTime, t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.DoInsert(atPosition, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.DoInsertCallback(s.duration, callback); return s; }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { s.DoInsertCallback(atPosition, callback); return s; }
    }
}
