/*
 * Lays out one page icon per scrollbar step in a row and slides a selector icon onto the icon of
 * the scrollbar's current page. Start builds the row once from the template. Update maps the
 * scrollbar value to a page and starts a SpringPanel move only when the page changes.
 */
using UnityEngine;

public class ScrollbarMirror : MonoBehaviour
{

	#region Inspector Variables

	[SerializeField] private UIScrollBar _scrollbar				= null;
	[SerializeField] private GameObject _pageIcon				= null;
	[SerializeField] private GameObject _selectorIcon			= null;
	
	#endregion

	#region Private Variables

	private int _pages											= 0;
	private int _currentIdx										= 0;
	private Transform[] _icons									= null;

	#endregion

	#region Unity Methods
	
	private void Start()
	{
		_pages						= _scrollbar.numberOfSteps;

		_icons						= new Transform[_pages];
		
		// The template is active just long enough to read its collider width, then hidden again.
		_pageIcon.SetActive(true);
		
		float pageIconWidth			= _pageIcon.collider2D.bounds.size.x * _pageIcon.transform.localScale.x;
		
		_pageIcon.SetActive(false);
		
		float totalWidth				= pageIconWidth * _pages;
		
		// With 3 icons of width 10 the start is -(15 - 5) = -10, placing icons at -10, 0 and 10;
		// with 4 icons it is -20.
		float posInitial				= -(totalWidth / 2 - (pageIconWidth / 2)  * (_pages % 2));
		
		for (int i = 0; i < _pages; ++i)
		{
			_icons[i] 				= InstantiateListItem(ref posInitial, _pageIcon, transform).transform;
		}

		_selectorIcon.transform.localPosition	= _icons[0].localPosition;
	}

	private void Update()
	{
		// With 5 pages and a value of 0.6 this gives round(2.4) = 2.
		int page		= Mathf.RoundToInt((_pages - 1) * _scrollbar.value);
		
		if (page != _currentIdx)
		{
			_currentIdx			= page;
			SpringPanel.Begin(_selectorIcon, _icons[_currentIdx].localPosition, 8);
		}
	}
	
	#endregion

	#region Private Methods

	/// <summary>
	/// Places a clone under parent at x = pos and advances pos by the clone's width, so the next
	/// call lands right beside it.
	/// </summary>
	private GameObject InstantiateListItem(ref float pos, GameObject item, Transform parent)
	{
		GameObject go					= Instantiate(item) as GameObject;
		
		go.SetActive(true);
		
		go.transform.parent				= parent;
		
		go.transform.localPosition		= Vector3.zero;
		
		go.transform.localScale 		= Vector3.one;
		
		float width 					= go.collider2D.bounds.size.x * go.transform.localScale.x;
		
		go.transform.Translate(new Vector3(pos, 0, 0));
		
		pos 							=  pos + width;
		
		return go;
	}

	#endregion

}
