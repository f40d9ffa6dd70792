using UnityEngine;
using System.Collections.Generic;

public class WidgetBRIBEVELPickFu : MonoBehaviour
{
	// Text explaining the task.
	[SerializeField]
	private UILabel labelTitleChoose;

	// Button to close on question.
	[SerializeField]
	private UIButton buttonClosePopupAsk;

	// Button to close on choose image.
	[SerializeField]
	private UIButton buttonCloseChooseImage;

	// Text saying "or".
	[SerializeField]
	private UILabel labelOr;

	// Message for generals purposes.
	[SerializeField]
	private UILabel labelMessage;

	// Button close on message.
	[SerializeField]
	private UIButton buttonMessage;

	// Texture shown looking to the left, first picture.
	[SerializeField]
	private UITexture textureLeft;

	// Texture shown looking to the right, second picture.
	[SerializeField]
	private UITexture textureRight;

	// Shadow used as background.
	[SerializeField]
	private UISprite spriteShadow;

	// Widget holding everything with background and buttons. First screen.
	[SerializeField]
	private UIWidget widgetPopupAsk;

	// Widget holding everything with background and buttons. Second screen, choose where user wants.
	[SerializeField]
	private UIWidget widgetChooseImage;

	// Widget holding the left display, where the user will look toward their right.
	[SerializeField]
	private UIWidget widgetSideLeft;

	// Widget holding the right display, where the user will look toward their left.
	[SerializeField]
	private UIWidget widgetSideRight;

	// Widget holding the display where the user will be able to write the answer.
	[SerializeField]
	private UIWidget widgetWriteYourAnswer;

	// Label showing what the user wrote.
	[SerializeField]
	private UILabel labelAnswer;

	// Widget showing window close confirmation.
	[SerializeField]
	private UIWidget widgetPopupQuit;

	// Widget showing custom messages like "Please wait" or error on writing small answers.
	[SerializeField]
	private UIWidget widgetMessage;

	// Enum to take notes of the current state of the popup.
	private BRIBEVELPickFuState _state;

	// Enum to store which side the user chosed to compile data.
	private ChosenSide _chosenSide;
	
	// Enum to store the order the user is watching the images to compile data. Did the user wathed with A on left or with B on left?	
	private Order _surveyOrder;

	// Survey's configuration, saved when the open Popup fuction call with all the texts, images and ids used.
	private Ads.BRIBEVELPickFu.BRIBEVELPickFuConfigSurvey _survey;
	
	// Action to call when the popup is closed.
	private System.Action<bool> _completed;
	
	// Strings of the waiting for answers messages .
	private List<string> _waitingMessages = new List<string>();
	
	private int _waitingIndex;
	
	// Logs for Analytics.
	private int _logTaps;
	private int _logCancels;
	private int _logImpressions;
	private int _logSubmissions;
	
	private enum ChosenSide {
		CHOSENSIDE_NONE, CHOSENSIDE_LEFT, CHOSENSIDE_RIGHT
	}
	
	private enum Order {
		ORDER_AB, ORDER_BA
	}

	private enum BRIBEVELPickFuState {
		TFGPICKFUSTATE_ASK_TO_CONTINUE, TFGPICKFUSTATE_CHOOSE, TFGPICKFUSTATE_TAP_TO_TYPE, TFGPICKFUSTATE_TYPING, TFGPICKFUSTATE_RESULT
	}
	
	// Function called when the popup is open. Have the survey to set everything up and a callback.
	public void Show(Ads.BRIBEVELPickFu.BRIBEVELPickFuConfigSurvey survey, System.Action<bool> completed)
	{
		_logImpressions = PlayerPrefs.GetInt("keyBRIBEVELPickFuImpressions");
		_logTaps = PlayerPrefs.GetInt("keyBRIBEVELPickFuTaps");
		_logSubmissions = PlayerPrefs.GetInt("keyBRIBEVELPickFuSubmissions");
		_logCancels = PlayerPrefs.GetInt("keyBRIBEVELPickFuCancels");
		
		_survey = survey;
		
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		
		float scale = (float) root.activeHeight / Screen.height;
		
		int height = Mathf.CeilToInt(Screen.height * scale);
		int width = Mathf.CeilToInt(Screen.width * scale);
		
		GetComponent<UIWidget>().SetDimensions(width, height);
		NGUITools.SetActive(spriteShadow.gameObject, true);
		
		if (_survey.has_custom_background) {
			spriteShadow.color = new Color(_survey.custom_background_r, _survey.custom_background_g, _survey.custom_background_b, _survey.custom_background_a);
		} else {
			spriteShadow.color = new Color(1f, 1f, 1f, 0.9f);
		}
		
		labelOr.color = new Color(1f - spriteShadow.color.r, 1f - spriteShadow.color.g, 1f - spriteShadow.color.b, 1f);
		
		_state = BRIBEVELPickFuState.TFGPICKFUSTATE_ASK_TO_CONTINUE;
		NGUITools.SetActive(widgetPopupAsk.gameObject, true);
		_completed = completed;
		
		if (survey.question != null) {
			labelTitleChoose.text = survey.question;
		}
		
		NGUITools.SetActive(buttonClosePopupAsk.gameObject, App.BRIBEVELPickFu.CloseButtonVisible);
		NGUITools.SetActive(buttonCloseChooseImage.gameObject, App.BRIBEVELPickFu.CloseButtonVisible);
		
		Texture tmpTextureA = LoadTexture(survey.local_a, survey.remote_a_texture);
		Texture tmpTextureB = LoadTexture(survey.local_b, survey.remote_b_texture);
		
		if (Random.Range(0f, 1f) <= survey.ab_chance) {
			_surveyOrder = Order.ORDER_AB;
			SetupTexture(textureLeft, tmpTextureA);
			SetupTexture(textureRight, tmpTextureB);
		} else {
			_surveyOrder = Order.ORDER_BA;
			SetupTexture(textureLeft, tmpTextureB);
			SetupTexture(textureRight, tmpTextureA);
		}
		
		widgetWriteYourAnswer.SetDimensions(Mathf.FloorToInt(0.45f * width), widgetWriteYourAnswer.height);
		
		_logTaps++;
		PlayerPrefs.SetInt("keyBRIBEVELPickFuTaps", _logTaps);
		PlayerPrefs.Save();
		
		Dictionary<string, string> parameters = AnalyticsGetBaseParameters();
		Analytics.LogEvent ("TFGPF_Tap", parameters);
	}
	
	// Quit function. Prepare analytics, set states and call or not the completed action based on user input.
	public void QuitConfirm()
	{
		_logCancels++;
		PlayerPrefs.SetInt("keyBRIBEVELPickFuCancels", _logCancels);
		PlayerPrefs.Save();
		
		Dictionary<string, string> parameters = AnalyticsGetBaseParameters();
		AnalyticsSetChosenAnswer(parameters);
		AnalyticsSetState(parameters);
		AnalyticsSetTextExplanation(parameters);
		Analytics.LogEvent("TFGPG_Cancel", parameters);
		
		DoQuit();
	}
	public void ChooseLeft()
	{
		_chosenSide = ChosenSide.CHOSENSIDE_LEFT;
		HandleChosenSide(widgetSideRight);
	}
	public void ChooseRight()
	{
		_chosenSide = ChosenSide.CHOSENSIDE_RIGHT;
		HandleChosenSide(widgetSideLeft);
	}
	public void GoChooseImage()
	{
		_state = BRIBEVELPickFuState.TFGPICKFUSTATE_CHOOSE;
		NGUITools.SetActive(widgetPopupAsk.gameObject, false);
		NGUITools.SetActive(widgetChooseImage.gameObject, true);
		NGUITools.SetActive(widgetSideLeft.gameObject, true);
		NGUITools.SetActive(widgetSideRight.gameObject, true);
	}
	public void HandleTapToWriteAnswer()
	{
		if (_state == BRIBEVELPickFuState.TFGPICKFUSTATE_TAP_TO_TYPE) {
			_state = BRIBEVELPickFuState.TFGPICKFUSTATE_TYPING;
			
			Dictionary<string, string> parameters = AnalyticsGetBaseParameters();
			AnalyticsSetChosenAnswer(parameters);
			
			Analytics.LogEvent("TFGPF_PickText", parameters);
		}
		GetComponent<WidgetBRIBEVELPickFuKeyboard>().ShowKeyboard();
	}
	public void TryToQuit()
	{
		Dictionary<string, string> parameters = AnalyticsGetBaseParameters();
		AnalyticsSetChosenAnswer(parameters);
		AnalyticsSetState(parameters);
		AnalyticsSetTextExplanation(parameters);
		Analytics.LogEvent("TFGPG_TryToCancel", parameters);
		
		NGUITools.SetActive(GetCurrentStateWidget().gameObject, false);
		NGUITools.SetActive(widgetPopupQuit.gameObject, true);
	}
	public void QuitCancel()
	{
		NGUITools.SetActive(widgetPopupQuit.gameObject, false);
		NGUITools.SetActive(GetCurrentStateWidget().gameObject, true);
	}
	public void ClosePopupMessage()
	{
		if (_state == BRIBEVELPickFuState.TFGPICKFUSTATE_RESULT) {
			DoQuit();
		} else {
			NGUITools.SetActive(widgetMessage.gameObject, false);
		}
	}
	public void Submit() 
	{
		if (labelAnswer.text.Length > 0) {
			ShowMessagePleaseWait();
			Invoke("ShowResult", App.BRIBEVELPickFu.TimeSimulatingProcessingAnswer);
			
			_logSubmissions++;
			PlayerPrefs.SetInt("keyBRIBEVELPickFuSubmissions", _logSubmissions);
			PlayerPrefs.Save();
			
			Dictionary<string, string> parameters = AnalyticsGetBaseParameters();
			AnalyticsSetChosenAnswer(parameters);
			AnalyticsSetTextExplanation(parameters);
			parameters.Add("isHelpfulAnswer", IsHelpfulAnswer().ToString());
			
			Analytics.LogEvent("TFGPF_Submission", parameters);
			
		} else {
			ShowMessage("Please write a valid explanation.");
		}
	}
	
	// Helper functions.
	
	// Return the texture to be used based on download or local file. Always favors download file.
	private Texture LoadTexture(string localTextureName, Texture remoteTexture)
	{
		if (remoteTexture != null) {
			return remoteTexture;
		} else {
			if (localTextureName != null) {
				return (Resources.Load("BRIBEVELPickFu/" + localTextureName) as Texture);
			} else {
				return null;
			}
		}
	}
	
	// Setup texture to have the correct size.
	private void SetupTexture(UITexture textureUI, Texture texture)
	{
		textureUI.mainTexture = texture;
		if (texture == null) {
			return;
		}

		int tmpHeightTexture = texture.height;
		int tmpWidthTexture = texture.width;
		int maxHeightArea = Mathf.RoundToInt(0.95f * textureUI.transform.parent.GetComponent<UIWidget>().height);
		int maxWidthArea = Mathf.RoundToInt(0.75f * (0.5f * GetComponent<UIWidget>().width));
		if (texture.height > maxHeightArea || texture.width > maxWidthArea) {			
			int maxHeight = Mathf.RoundToInt(((float) texture.height * maxWidthArea) / texture.width);
			int maxWidth = Mathf.RoundToInt(((float) texture.width * maxHeightArea) / texture.height);
			if (texture.width > texture.height) { // Landscape
				if (maxHeight > maxHeightArea) {
					tmpHeightTexture = maxHeightArea;
					tmpWidthTexture = maxWidth;
				} else {
					tmpHeightTexture = maxHeight;
					tmpWidthTexture = maxWidthArea;
				}
			} else { // Portrait
				if (maxWidth > maxWidthArea) {
					tmpHeightTexture = maxHeight;
					tmpWidthTexture = maxWidthArea;
				} else {
					tmpHeightTexture = maxHeightArea;
					tmpWidthTexture = maxWidth;
				}
			}
		}
		textureUI.SetDimensions(tmpWidthTexture, tmpHeightTexture);
	}
	
	// Change the message shown for the user. Overlap the entire Popup.
	private void ShowMessage(string message)
	{
		NGUITools.SetActive(widgetMessage.gameObject, true);
		NGUITools.SetActive(buttonMessage.gameObject, true);
		labelMessage.text = message;
	}

	// Setup timer for the messages to animatate.
	private void ShowMessagePleaseWait()
	{
		_waitingIndex = 0;
		
		_waitingMessages.Clear();
		_waitingMessages.Add ("Please wait");
		_waitingMessages.Add ("Please wait.");
		_waitingMessages.Add ("Please wait..");
		_waitingMessages.Add ("Please wait...");
		_waitingMessages.Add ("Please wait..");
		_waitingMessages.Add ("Please wait.");
		
		ShowMessage ("Please wait");
		NGUITools.SetActive(buttonMessage.gameObject, false);
		InvokeRepeating("KeepShowingMessagesPleaseWait", 0f, 0.5f);
	}
	
	// Change the displayed message.
	private void KeepShowingMessagesPleaseWait()
	{
		labelMessage.text = _waitingMessages[_waitingIndex];
		_waitingIndex++;
		
		if (_waitingIndex >= _waitingMessages.Count) {
			_waitingIndex = 0;
		}
	}
	
	// Disable the waiting animation, and show the thank you screen.
	private void ShowResult()
	{
		CancelInvoke("KeepShowingMessagesPleaseWait");
		_state = BRIBEVELPickFuState.TFGPICKFUSTATE_RESULT;
		ShowMessage("Thanks for your time.\nEnjoy your reward!");
	}
	
	// Check to see if the explanation has at least MinAnswerLengthToBeValid letters and counts as a "helpful answer".
	private bool IsHelpfulAnswer()
	{
		return (labelAnswer.text.Length >= App.BRIBEVELPickFu.MinAnswerLengthToBeValid);
	}
	
	// Call the completed callback and destroy the popup object. Other variables will be gone as well.
	private void DoQuit()
	{
		if (_completed != null) {
			_completed(_state == BRIBEVELPickFuState.TFGPICKFUSTATE_RESULT);
		}
		NGUITools.Destroy(gameObject);
	}
	
	// Change the Widgets visible to give user the feedback of what panel entering.
	// Widget to be made visible is give by parameter, because while user still choosing, it will be the side NOT chosen that will be switched.
	private void HandleChosenSide(UIWidget otherSide)
	{
		_state = BRIBEVELPickFuState.TFGPICKFUSTATE_TAP_TO_TYPE;
		widgetWriteYourAnswer.transform.localPosition = otherSide.transform.localPosition;
		NGUITools.SetActive(labelOr.gameObject, false);
		NGUITools.SetActive(otherSide.gameObject, false);
		NGUITools.SetActive(widgetWriteYourAnswer.gameObject, true);		
		labelTitleChoose.text = "Please explain your choice";
		labelTitleChoose.GetComponent<UITweener>().enabled = true;
		
		Dictionary<string, string> parameters = AnalyticsGetBaseParameters();
		AnalyticsSetChosenAnswer(parameters);
		Analytics.LogEvent("TFGPF_Choose", parameters);
	}
	
	// Compile the data for Analytics based on what the user chosed, regardlless of the order they are displayed.
	private void AnalyticsSetChosenAnswer(Dictionary<string, string> parameters)
	{
		if ((_chosenSide == ChosenSide.CHOSENSIDE_LEFT && _surveyOrder == Order.ORDER_AB) ||
		    (_chosenSide == ChosenSide.CHOSENSIDE_RIGHT && _surveyOrder == Order.ORDER_BA)) {
			parameters.Add("answer", _survey.id_a);
			parameters.Add("order", _surveyOrder.ToString());
		} else {
			if ((_chosenSide == ChosenSide.CHOSENSIDE_RIGHT && _surveyOrder == Order.ORDER_AB) ||
			    (_chosenSide == ChosenSide.CHOSENSIDE_LEFT && _surveyOrder == Order.ORDER_BA)) {
				parameters.Add("answer", _survey.id_b);
				parameters.Add("order", _surveyOrder.ToString());
			}
		}
	}
	
	// Add the text explanation from the user for the Analytics.
	private void AnalyticsSetTextExplanation(Dictionary<string, string> parameters)
	{
		parameters.Add("explanation", labelAnswer.text);
	}
	
	// Add the paremeters that all the calls to Analytics need to compile the dashboards.
	private Dictionary<string, string> AnalyticsGetBaseParameters()
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("previousCancels", _logCancels.ToString());
		parameters.Add("previousImpressions", _logImpressions.ToString());
		parameters.Add("previousSubmissions", _logSubmissions.ToString());
		parameters.Add("previousTaps", _logTaps.ToString());
		parameters.Add("id", _survey.id.ToString());
		
		return parameters;
	}

	// Return the widget based on the state the Popup is actualy.
	private UIWidget GetCurrentStateWidget()
	{
		switch (_state) {
			case BRIBEVELPickFuState.TFGPICKFUSTATE_ASK_TO_CONTINUE:
				return widgetPopupAsk;
			case BRIBEVELPickFuState.TFGPICKFUSTATE_CHOOSE:
			case BRIBEVELPickFuState.TFGPICKFUSTATE_TAP_TO_TYPE:
			case BRIBEVELPickFuState.TFGPICKFUSTATE_TYPING:
			case BRIBEVELPickFuState.TFGPICKFUSTATE_RESULT:
				return widgetChooseImage;
			default:
				return null;
		}
	}
	
	// Analytics to add the BRIBEVELPickFuState on the parameters.
	private void AnalyticsSetState(Dictionary<string, string> parameters)
	{
		parameters.Add ("state", _state.ToString());
	}
	
	void Start ()
	{
		
	}

	void Update()
	{
		
	}
}
