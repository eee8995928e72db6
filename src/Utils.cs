using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Utils
{
	/// <summary>
	/// Convenience method to throw an error if a condition isn't met.
	/// Preferred to checking a condition then throwing an error to keep everything on one line for easier in-line commenting and breakpointing.
	/// </summary>
	/// <param name="condition"></param>
	public static void Assert(bool condition)
	{
		// Only logs an error and never throws, so execution goes on after a failed check.
		if (!condition)
			Debug.LogError("Assertion failed @ " + GetMethodNameInStack(1));
	}

	public static void AssertObject(Object o, string name = "")
	{
		if (o == null)
		{
			// A null name here causes an error rather than the default label.
			if (name == string.Empty)
				name = "Object";

			Debug.LogError(name + " is null. @ " + GetMethodNameInStack(1));
		}
	}

	public static void ReportMethodCallError()
	{
		Debug.LogError(GetMethodNameInStack(1) + "() shouldn't be called. It's called from " + GetMethodNameInStack(2) + ".");
	}	

	public static void ReportError(string strError, string strObject)
	{
		Debug.LogError(strError + " in " + GetMethodNameInStack(1) + "() : " + strObject);
	}	

	/// <summary>
	/// Checks if 2 float values are approximately equal to one another
	/// </summary>
	public static bool IsFloatApproximatelyEqual(float a, float b, float tolerance)
	{
		return Mathf.Abs(a - b) < tolerance;
	}

	/// <summary>
	/// Gets the name of a method a given index up in the callstack (e.g. from a checking method)
	/// </summary>
	public static string GetMethodNameInStack(int index)
	{
		// The extra 1 skips this method's own frame, so index 1 names the caller of the method
		// that called this.
		System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(index + 1, true);
		System.Reflection.MethodBase method = frame.GetMethod();
		if (method != null)
			return method.ReflectedType.Name + "." + method.Name + "()";
		else
			return "system";
	}

	/// <summary>
	/// Gets the full hierarchical name of a given transform, e.g. "World/Scene/Sky"
	/// </summary>
	public static string GetFullName(Transform transform)
	{
		Stack<string> stack = new Stack<string>();
		while (transform != null)
		{
			stack.Push(transform.name);
			transform = transform.parent;
		}
		StringBuilder sb = new StringBuilder();
		// Names are pushed from the leaf up to the root, so popping gives root-first order; a null
		// transform returns an empty string.
		if (stack.Count > 0)
			sb.Append(stack.Pop());
		while (stack.Count > 0)
			sb.Append("/").Append(stack.Pop());
		return sb.ToString();
	}

	/// <summary>
	/// Gets the full hierarchical name of the game object, e.g. "World/Scene/Sky"
	/// </summary>
	public static string GetFullName(GameObject go)
	{
		return GetFullName(go.transform);
	}

	/// <summary>
	/// Gets the full hierarchical name of a given behaviour's transform, e.g. "World/Scene/Sky"
	/// </summary>
	public static string GetFullName(MonoBehaviour behaviour)
	{
		return GetFullName(behaviour.transform);
	}

	/// <summary>
	/// Sets the parent of the given child and resets its transform to match the parent.
	/// </summary>
	/// <param name="childTrans"></param>
	/// <param name="parent"></param>
	public static void ParentAndResetTransform(Transform childTrans, Transform parent)
	{
		childTrans.SetParent(parent);
		// Both position and rotation are zeroed in this one chained assignment.
		childTrans.localPosition = childTrans.localEulerAngles = Vector3.zero;
		childTrans.localScale = Vector3.one;
	}

	/// <summary>
	/// Wraps angleToWrap by 360 degree intervals until it is within 180 degrees of angleDest.
	/// </summary>
	public static float WrapAngleTowards(float angleToWrap, float angleDest)
	{
		// Output stays within [angleDest-180, angleDest+180]; for example 350 toward 0 gives -10.
		// The loops run once per 360 degree step, so huge inputs take many passes.
		while (angleToWrap < angleDest - 180)
		{
			angleToWrap += 360;
		}
		while (angleToWrap > angleDest + 180)
		{
			angleToWrap -= 360;
		}
		return angleToWrap;
	}

	/// <summary>
	/// Wraps eulerToWrap so that all three angles are within 180 degrees of the corresponding components of eulerDest.
	/// </summary>
	public static Vector3 WrapAnglesTowards(Vector3 eulerToWrap, Vector3 eulerDest)
	{
		eulerToWrap.x = WrapAngleTowards(eulerToWrap.x, eulerDest.x);
		eulerToWrap.y = WrapAngleTowards(eulerToWrap.y, eulerDest.y);
		eulerToWrap.z = WrapAngleTowards(eulerToWrap.z, eulerDest.z);
		return eulerToWrap;
	}

	/// <summary>
	/// Unclamped version of Vector3.Lerp.
	/// </summary>
	public static Vector3 UnclampedVectorLerp(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(UnclampedLerp(a.x, b.x, t), UnclampedLerp(a.y, b.y, t), UnclampedLerp(a.z, b.z, t));
	}

	/// <summary>
	/// Unclamped version of Mathf.Lerp.
	/// </summary>
	public static float UnclampedLerp(float a, float b, float t)
	{
		// When t is outside 0 to 1 it extrapolates; for example a=0, b=10, t=1.5 gives 15.
		return t * b + (1.0f - t) * a;
	}

	/// <summary>
	/// Turns an enum string into something that is more human-legible. e.g: "POWER_UP" -> "POWER UP".
	/// </summary>
	/// <param name="_string"></param>
	/// <returns></returns>
	public static string PrettifyEnum(string _string, bool _toUpper = true)
	{
		return (_toUpper ? _string.Replace('_', ' ').ToUpper() : _string.Replace('_', ' '));
	}

    public static float EaseOutElastic(float start, float end, float value)
    {
        // From here on, end holds the change in value rather than the end value.
        end -= start;

        float d = 1f;
        float p = d * 0.3f;
        float s;
        float a = 0;

        // Value is the progress from 0 to 1. Both ends return exactly, so the curve starts at
        // start and lands on end.
        if (value == 0) return start;

        if ((value = value / d) == 1) return start + end;

        // a always starts at 0, so this branch always runs and the else branch is never reached.
        if (a == 0f || a < Mathf.Abs(end))
        {
            a = end;
            s = p * 0.25f;
        }
        else
        {
            s = p / (2 * Mathf.PI) * Mathf.Asin(end / a);
        }

        // The oscillation is scaled by 2^(-10*value), which fades it out; the curve overshoots end
        // and settles on it.
        return (a * Mathf.Pow(2, -10 * value) * Mathf.Sin((value * d - s) * (2 * Mathf.PI) / p) + end + start);
    }
}
