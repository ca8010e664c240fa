/*
 * Fits a fixed 320×480 design into any screen by shrinking the camera's pixel rectangle to the
 * largest area with that aspect ratio.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ResizeCamera : MonoBehaviour {

	public int width = 320;
	public int height = 480;

	// ループ前に一度だけ呼ばれる
	private void Start () {
		float widthRate = (float)Screen.width / width;
		float heightRate = (float)Screen.height / height;

		// A wider screen gets centred side bars: 768×1024 gives rates of 2.4 and 2.13, so the view
		// is 682.7 pixels wide at x = 42.7. A taller screen keeps the full width, and the view
		// sits at the top with the spare height below it.
		if(widthRate > heightRate) {
			float viewWidth = width * heightRate;
			float viewRestX = Screen.width - viewWidth;
			camera.pixelRect = new Rect(viewRestX / 2.0f, 0.0f, viewWidth, Screen.height);
		} else {
			float viewHeight = height * widthRate;
			float viewRestY = Screen.height - viewHeight;
			camera.pixelRect = new Rect(0.0f, viewRestY, Screen.width, viewHeight);
		}
	}
}
