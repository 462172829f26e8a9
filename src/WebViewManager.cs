/*
 * Shows a URL in a native web view placed below a close button, downloading the page itself and
 * handing the HTML to the view. ActiveWebView ignores calls while the view is open, sets the top
 * margin, shows the container and starts the download. CloseWebView hides the view again and
 * clears the open flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WebViewManager : MonoBehaviour
{
	private WebViewObject webView;
	private bool isOpen;

	void Awake() {
		webView = GetComponentInChildren<WebViewObject>();
	}

	public void ActiveWebView( string url )
	{
		if ( isOpen )return;
		isOpen = true;
		webView.Init();
		Transform closeButtonTransform = transform.Find("ScreenContainer").Find("WebViewCloseButton");
		float closeButtonHeight = closeButtonTransform.GetComponent<RectTransform>().rect.height;
		float parentHeight = transform.parent.GetComponent<RectTransform>().rect.height;
		
		// The close button's share of the parent height, in screen pixels. Example: a 100-unit
		// button in a 1000-unit parent on a 2000-pixel screen gives a 200-pixel margin; on iPhone
		// X devices the safe-area gap minus 102 is added.
		float webViewHeight = (closeButtonHeight/parentHeight)*Screen.height;
		float safeOffset = 0;
		if(DeviceUtils.IsIPhoneX()) {
			safeOffset = Screen.height - DeviceUtils.GetInstance().GetSafeArea().height - 102f;
		}
		webViewHeight = webViewHeight+safeOffset;

		webView.SetMargins( 0, (int) webViewHeight, 0, 0 );
		webView.SetVisibility( true );
		transform.localScale = Vector3.one;
		StartCoroutine(LoadHtmlFromUrl(url));
	}

	private IEnumerator LoadHtmlFromUrl(string url) {
		WWW www = new WWW(url);
		yield return www;
		// A failed request shows no page: the web view closes and the generic error is shown.
		if (!string.IsNullOrEmpty(www.error)) {
			www.Dispose();
			CloseWebView();
			AlertDialog.CreateLocalizedDialog("genericErrorBody");
			yield break;
		}
		webView.LoadHTML( www.text, url );
		www.Dispose();
	}

	public void CloseWebView()
	{
		SoundManager.GetInstance().Play( "Closing Sound", false );
		webView.SetVisibility( false );
		transform.localScale = Vector3.zero;
		isOpen = false;
	}
}
