// Stand-in for LeanTween (the tweening library: LeanTween, LTDescr, LeanTweenType). A hidden LeanTween object
// runs the tweens each frame of the engine's player loop, in game time or, with setUseEstimatedTime, in real
// time; values, moves, scales and colours are eased, looped and repeated as set, and completion callbacks fire.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds only these eight types, while LeanTween's LeanTweenType has many more members, so the
/// numbers behind these names need not match the library's.
/// </summary>
public enum LeanTweenType
{
	linear,
	easeInExpo,
	easeOutExpo,
	easeOutBounce,
	easeOutBack,
	once,
	clamp,
	pingPong
}

public class LTDescr
{
	private static int s_lastId;

	public int id { get; private set; }

	internal GameObject target;
	internal float time;
	internal float passed;
	internal bool useEstimatedTime;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal LeanTweenType loopType = LeanTweenType.once;
	internal int loopCount;
	internal bool onCompleteOnRepeat;
	internal bool reversed;
	internal Action onComplete;
	// Reads the start value when the tween first runs and returns what applies an eased ratio.
	internal Func<Action<float>> start;
	internal Action<float> apply;

	internal LTDescr(GameObject target, float time, Func<Action<float>> start)
	{
		id = ++s_lastId;
		this.target = target;
		this.time = time;
		this.start = start;
	}

	public LTDescr setEase(LeanTweenType easeType)
	{
		ease = easeType;
		return this;
	}

	public LTDescr setUseEstimatedTime(bool useEstimatedTime)
	{
		this.useEstimatedTime = useEstimatedTime;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	public LTDescr setOnCompleteOnRepeat(bool isOn)
	{
		onCompleteOnRepeat = isOn;
		return this;
	}

	public LTDescr setLoopType(LeanTweenType loopType)
	{
		this.loopType = loopType;
		return this;
	}

	public LTDescr setLoopPingPong()
	{
		loopType = LeanTweenType.pingPong;
		if (loopCount == 0)
		{
			loopCount = -1;
		}
		return this;
	}

	public LTDescr setLoopClamp()
	{
		loopType = LeanTweenType.clamp;
		if (loopCount == 0)
		{
			loopCount = -1;
		}
		return this;
	}

	// A negative count repeats for ever.
	public LTDescr setRepeat(int repeat)
	{
		loopCount = repeat;
		if ((repeat > 1 || repeat < 0) && loopType == LeanTweenType.once)
		{
			loopType = LeanTweenType.clamp;
		}
		return this;
	}
}

public class LeanTween : MonoBehaviour
{
	private static LeanTween s_runner;

	private readonly List<LTDescr> m_tweens = new List<LTDescr>();

	/// <summary>
	/// No cap on live tweens here, unlike LeanTween, which sets aside a fixed number of slots (400
	/// unless LeanTween.init asks for more) and logs an error once they run out.
	/// </summary>
	private static LTDescr Add(GameObject target, float time, Func<Action<float>> start)
	{
		if (s_runner == null)
		{
			// The runner object stays visible in the hierarchy, while LeanTween hides its
			// ~LeanTween object with HideFlags.
			GameObject go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			s_runner = go.AddComponent<LeanTween>();
		}
		LTDescr tween = new LTDescr(target, time, start);
		s_runner.m_tweens.Add(tween);
		return tween;
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return Add(gameObject, time, () => ratio => callOnUpdate(from + (to - from) * ratio));
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		return Add(gameObject, time, () => ratio => { });
	}

	public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
	{
		return Add(rectTrans.gameObject, time, () =>
		{
			Vector2 from = rectTrans.anchoredPosition;
			return ratio => rectTrans.anchoredPosition = new Vector2(from.x + (to.x - from.x) * ratio, from.y + (to.y - from.y) * ratio);
		});
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		return Add(gameObject, time, () =>
		{
			float from = gameObject.transform.localPosition.x;
			return ratio =>
			{
				Vector3 position = gameObject.transform.localPosition;
				gameObject.transform.localPosition = new Vector3(from + (to - from) * ratio, position.y, position.z);
			};
		});
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		return Add(gameObject, time, () =>
		{
			float from = gameObject.transform.localPosition.y;
			return ratio =>
			{
				Vector3 position = gameObject.transform.localPosition;
				gameObject.transform.localPosition = new Vector3(position.x, from + (to - from) * ratio, position.z);
			};
		});
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		return Add(gameObject, time, () => Scale(gameObject.transform, to));
	}

	public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
	{
		return Add(rectTrans.gameObject, time, () => Scale(rectTrans, to));
	}

	private static Action<float> Scale(Transform transform, Vector3 to)
	{
		Vector3 from = transform.localScale;
		return ratio => transform.localScale = new Vector3(from.x + (to.x - from.x) * ratio, from.y + (to.y - from.y) * ratio, from.z + (to.z - from.z) * ratio);
	}

	// The colour of the rect's Image (or other Graphic).
	public static LTDescr color(RectTransform rectTrans, Color to, float time)
	{
		return Add(rectTrans.gameObject, time, () => Tint(rectTrans.GetComponent<Graphic>(), to));
	}

	public static LTDescr textColor(RectTransform rectTrans, Color to, float time)
	{
		return Add(rectTrans.gameObject, time, () => Tint(rectTrans.GetComponent<Text>(), to));
	}

	private static Action<float> Tint(Graphic graphic, Color to)
	{
		if (graphic == null)
		{
			return ratio => { };
		}
		Color from = graphic.color;
		return ratio => graphic.color = new Color(from.r + (to.r - from.r) * ratio, from.g + (to.g - from.g) * ratio, from.b + (to.b - from.b) * ratio, from.a + (to.a - from.a) * ratio);
	}

	public static void cancel(GameObject gameObject)
	{
		if (s_runner != null)
		{
			s_runner.m_tweens.RemoveAll(tween => ReferenceEquals(tween.target, gameObject));
		}
	}

	public static void cancel(int uniqueId)
	{
		if (s_runner != null)
		{
			s_runner.m_tweens.RemoveAll(tween => tween.id == uniqueId);
		}
	}

	private void Update()
	{
		foreach (LTDescr tween in m_tweens.ToArray())
		{
			if (!m_tweens.Contains(tween))
			{
				continue;
			}
			if (tween.target == null)
			{
				m_tweens.Remove(tween);
				continue;
			}
			if (tween.apply == null)
			{
				tween.apply = tween.start();
			}

			tween.passed += tween.useEstimatedTime ? Time.unscaledDeltaTime : Time.deltaTime;
			float ratio = tween.time > 0f ? Mathf.Min(tween.passed / tween.time, 1f) : 1f;
			tween.apply(Ease(tween.ease, tween.reversed ? 1f - ratio : ratio));
			if (ratio < 1f)
			{
				continue;
			}

			if (tween.loopType == LeanTweenType.once || tween.loopCount == 1)
			{
				m_tweens.Remove(tween);
				if (tween.onComplete != null)
				{
					tween.onComplete();
				}
				continue;
			}
			if (tween.onCompleteOnRepeat && tween.onComplete != null)
			{
				tween.onComplete();
			}
			if (tween.loopCount > 1)
			{
				tween.loopCount--;
			}
			if (tween.loopType == LeanTweenType.pingPong)
			{
				tween.reversed = !tween.reversed;
			}
			tween.passed = 0f;
		}
	}

	private static float Ease(LeanTweenType ease, float t)
	{
		switch (ease)
		{
			case LeanTweenType.easeInExpo:
				return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));

			case LeanTweenType.easeOutExpo:
				return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);

			case LeanTweenType.easeOutBack:
				const float s = 1.70158f;
				t -= 1f;
				return t * t * ((s + 1f) * t + s) + 1f;

			case LeanTweenType.easeOutBounce:
				if (t < 1f / 2.75f)
				{
					return 7.5625f * t * t;
				}
				if (t < 2f / 2.75f)
				{
					t -= 1.5f / 2.75f;
					return 7.5625f * t * t + 0.75f;
				}
				if (t < 2.5f / 2.75f)
				{
					t -= 2.25f / 2.75f;
					return 7.5625f * t * t + 0.9375f;
				}
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;

			default:
				return t;
		}
	}
}
