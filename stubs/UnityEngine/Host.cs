/*
 * A stand-in for the Unity engine (not the engine): time, screen, input, quitting and the GUI,
 * over state that the host (the example) sets each frame and reads back.
 */
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float time, deltaTime = 0.02f, fixedDeltaTime = 0.02f;
	}

	public static class Screen
	{
		public static int width = 800, height = 600;
	}

	public static class Input
	{
		// This frame's axes, and the keys and buttons down in it.
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static HashSet<string> down = new HashSet<string>();

		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
		public static bool GetButton(string buttonName) => down.Contains(buttonName);
		public static bool GetKey(string name) => down.Contains(name);
		public static bool GetKeyDown(string name) => down.Contains(name);
	}

	public static class Application
	{
		public static bool quitting;

		public static void Quit() => quitting = true;
	}

	public class GUISkin : Object { }

	public static class GUI
	{
		public static GUISkin skin;
		// The text drawn this frame, and where the mouse clicked in it (none: null).
		public static List<string> drawn = new List<string>();
		public static Vector3? click;

		static bool Clicked(Rect r) => click is Vector3 c && c.x >= r.x && c.x <= r.x + r.width && c.y >= r.y && c.y <= r.y + r.height;

		public static void Box(Rect position, string text) => drawn.Add(text);
		public static void Label(Rect position, string text) => drawn.Add(text);

		public static bool Button(Rect position, string text)
		{
			drawn.Add(text);
			return Clicked(position);
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			return Clicked(position) ? leftValue + (rightValue - leftValue) * (click.Value.x - position.x) / position.width : value;
		}
	}
}
