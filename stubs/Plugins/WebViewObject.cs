// Stand-in for the unity-webview plugin's WebViewObject (native overlay not available here): keeps what it would show and logs it.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	string html;
	bool visible;

	/// <summary>The last HTML loaded, for tests and the host's `show`.</summary>
	public string LastHtml { get { return html; } }
	/// <summary>Whether the overlay is shown, for tests and the host's `show`.</summary>
	public bool IsVisible { get { return visible; } }

	public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null,
		Action<string> httpErr = null, Action<string> ld = null, bool enableWKWebView = false, Action<string> started = null)
	{
		Debug.Log("WebView: init");
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		Debug.Log(string.Format("WebView: margins {0} {1} {2} {3}", left, top, right, bottom));
	}

	public void SetVisibility(bool v)
	{
		visible = v;
		Debug.Log("WebView: " + (v ? "shown" : "hidden"));
	}

	public void LoadHTML(string html, string baseUrl)
	{
		this.html = html;
		Debug.Log("WebView: HTML (" + html.Length + " chars, base " + baseUrl + "): " + html);
	}
}
