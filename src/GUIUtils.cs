/*
 * Static GUI drawing helpers: a tinted two-layer progress bar, and quads drawn with GL using
 * either the caller's material or a shared hidden material whose shader and texture are replaced
 * on each call.
 */
using UnityEngine;

public static class GUIUtils {

	private static Material _mat;
	private static Material _normalMat;

    public enum Direction {
        Horizontal,
        Vertical
    }

	public static void DrawProgressBar(Rect r, float progress, Color foreground, Color background, Direction direction = Direction.Horizontal) {
		Color storedColor = GUI.color;
		// Multiplying by the current GUI alpha means a caller that fades the whole GUI fades the
		// bar too.
		GUI.color = new Color(background.r, background.g, background.b, storedColor.a * background.a);
		GUI.DrawTexture(r, Imaging.blankTexture);
		GUI.color = new Color(foreground.r, foreground.g, foreground.b, storedColor.a * foreground.a);

        Rect bar;
        if (direction == Direction.Horizontal) {
            bar = new Rect(r.x, r.y, r.width * Mathf.Clamp01(progress), r.height);
        } else {
            float height = r.height;
            // Vertical bars grow from the bottom: a height of 100 with progress 0.3 gives a
            // 30-pixel bar starting 70 pixels down.
            float barHeight = r.height * Mathf.Clamp01(progress);
            bar = new Rect(r.x, r.y + height - barHeight, r.width, barHeight);
        }

		GUI.DrawTexture(bar, Imaging.blankTexture);
		GUI.color = storedColor;
	}

	private static Material mat {
		get {
			if (_mat == null) {
				_mat = new Material ("Shader \"Hidden/P\"{Subshader{Pass{}}}");
			}
			return _mat;
		}
	}

	public static Material normalMat {
		get {
			if (_normalMat == null) {
				_normalMat = new Material (@"
Shader ""Hidden/GUI"" 
{
	Properties { _MainTex (""Tex"",	2D)	= ""white""	{} }
	SubShader 
	{ 
		Blend SrcAlpha OneMinusSrcAlpha
		Pass
		{
			SetTexture [_MainTex] { combine texture }
		}
	}
}");
			}
			return _normalMat;
		}
	}

	public static void Draw(Rect rect, Material mat) {
		Draw (rect, new Vector2(rect.width, rect.height), mat);
	}

	public static void Draw (Rect rect, Vector2 uvSize, Material mat) {
		// OnGUI runs for several event types per frame; drawing only on Repaint keeps GL geometry
		// from being issued for the others.
		if (Event.current.type != EventType.Repaint) return;
		// UV repeat factors are the rect size over uvSize. The default overload passes the rect
		// size, giving 1 and one texture copy, while a uvSize half the rect's size gives 2.
		float ratio1 = rect.width / uvSize.x;
		float ratio2 = rect.height / uvSize.y;
		mat.SetPass (0);
		GL.Begin (GL.QUADS);
		GL.Color (GUI.color);
        
        // Top vertices get v equal to ratio2 and bottom vertices get 0, which flips V against the
        // downward GUI y axis.
        GL.TexCoord3 (0f, ratio2, 0f);
        GL.Vertex3 (rect.x, rect.y, 0f);
        GL.TexCoord3 (ratio1, ratio2, 0f);
        GL.Vertex3 (rect.x + rect.width, rect.y, 0f);
        GL.TexCoord3 (ratio1, 0f, 0f);
        GL.Vertex3 (rect.x + rect.width, rect.y + rect.height, 0f);
        GL.TexCoord3 (0f, 0f, 0f);
        GL.Vertex3 (rect.x, rect.y + rect.height, 0f);
        
		GL.End ();
	}

	public static void Draw (Rect rect, Texture2D tex, Shader shader) {
		Draw (rect, new Vector2(rect.width, rect.height), tex, shader);
	}

	public static void Draw (Rect rect, Vector2 uvSize, Texture2D tex, Shader shader) {
		// The shared material is overwritten on every call, so its shader and texture hold only
		// until the next call.
		mat.shader = shader;
		mat.SetTexture ("_MainTex", tex);
		Draw (rect, uvSize, mat);
	}

	public static void UnfocusGUI () {
		GUI.SetNextControlName ("");
		GUI.FocusControl ("");
	}
}
