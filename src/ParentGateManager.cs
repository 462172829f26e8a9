using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Parent gate: asks a multiplication that a young child is unlikely to answer. A right answer
/// closes the gate and calls the delegate's OnParentGateSuccess; a wrong one just closes it. The
/// view comes from the "Prefabs/ParentGate" prefab, instantiated on first use in each scene.
/// </summary>
public class ParentGateManager : MonoBehaviour
{
	public GameObject panel;
	public Text questionText;
	public InputField answerInput;

	private ParentGateDelegate theDelegate;
	private int answer;
	private static ParentGateManager sharedInstance;

	public static ParentGateManager GetInstance()
	{
		// A scene change destroys the gate with its scene, so a new one is made when needed.
		if(sharedInstance == null)
		{
			GameObject gate = Instantiate(Resources.Load("Prefabs/ParentGate", typeof(GameObject))) as GameObject;
			sharedInstance = gate.GetComponent<ParentGateManager>();
		}
		return sharedInstance;
	}

	void Awake()
	{
		sharedInstance = this;
	}

	public void Open(ParentGateDelegate theDelegate)
	{
		this.theDelegate = theDelegate;
		int first = Random.Range(6, 10);
		int second = Random.Range(3, 10);
		answer = first * second;
		questionText.text = first + " x " + second + " = ?";
		answerInput.text = string.Empty;
		panel.SetActive(true);
		Debug.Log("Parent gate opened for " + theDelegate.GetReadableName());
	}

	public bool IsOpen()
	{
		return panel.activeSelf;
	}

	public void Close()
	{
		panel.SetActive(false);
	}

	public void SubmitButtonCallback()
	{
		Close();
		if(answerInput.text.Trim() == answer.ToString())
		{
			theDelegate.OnParentGateSuccess();
		}
	}
}
