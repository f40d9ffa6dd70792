/*
 * Runs the lottery roulette screen. On enable it builds one cell per distinct reward in shuffled
 * order, stacked vertically around the panel's centre, plus three hidden result cells. Spin goes
 * from STOPPED to SPINNING, spends a ticket and picks the result beforehand, and a second press
 * moves to STOPPING. Update scrolls the cells down each frame and moves the bottom cell back to
 * the top; when stopping, it snaps once the middle cell passes the centre, then shows the result
 * cells and awards the middle one. Disabling destroys all cells and unsubscribes from events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Lazily creates one System.Random seeded from the tick count and the creating thread's id; it
/// sits in a single static field, so every caller after the first uses the same generator.
/// </summary>
public static class ThreadSafeRandom
{
    private static System.Random Local;
    public static System.Random ThisThreadsRandom
    {
        get { return Local ?? (Local = new System.Random(unchecked(Environment.TickCount * 31 + System.Threading.Thread.CurrentThread.ManagedThreadId))); }
    }
}

static class MyExtensions
{
    /// <summary>
    /// Fisher–Yates shuffle in place: n walks down from Count-1 to 1, and slot n swaps with a
    /// random index in 0..n. Lists with zero or one element are left unchanged.
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = ThreadSafeRandom.ThisThreadsRandom.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}


public class LotteryScreen : UIScreen
{
    [SerializeField] private UILabel _spinsLeftLabel;
    [SerializeField] private GameObject _panel;

    [SerializeField] private GameObject _baseCell;
    [SerializeField] private GameObject _baseResultCell;

    [SerializeField] private UILabel _buttonLabel;
    [SerializeField] private GameObject _spinButton;
    [SerializeField] private GameObject _getMoreSpinsButton;

    [SerializeField] private GameObject _lotteryFX;
    [SerializeField] private GameObject _rewardLabel;

    [SerializeField] private AudioClip _spinSound;
    [SerializeField] private AudioClip _stopSound;

    [SerializeField] private LotteryTicketsStoreItem _lotteryStoreItem;

    [SerializeField, Range(0.0f, 1.0f)] private float _spinSpeed;
    
    private RoulleteState _state = RoulleteState.STOPPED;

    private List<GameObject> _cellList;
    private GameObject _upperResultCell;
    private GameObject _middleResultCell;
    private GameObject _bottomResultCell;

    /// <summary>
    /// Index in _cellList of the cell that must rest at the panel centre when a spin stops.
    /// </summary>
    private int _middleCellIndex;
    /// <summary>
    /// The y below which the last cell is moved back to the top while spinning.
    /// </summary>
    private float _listEndingY;
    private float _cellHeight;
    private float _spacing = 10f;

    private TopBarController _topBarController;

    public event Action EventLotteryClosed;

    /// <summary>
    /// Only STOPPED and SPINNING change the text, so the stop label stays up during STOPPING.
    /// </summary>
    void UpdateButtonLabel()
    {
        if (_state == RoulleteState.STOPPED)
        {
            _buttonLabel.text = Localization.Get("LotterySpinLabel");
        } else if (_state == RoulleteState.SPINNING)
        {
            _buttonLabel.text = Localization.Get("LotteryStopLabel");
        }
        

    }

    void Awake()
    {
        _topBarController = FindObjectOfType<TopBarController>();
    }

    /// <summary>
    /// Each enable rebuilds the roulette from scratch and OnDisable destroys it, so the two must
    /// stay paired.
    /// </summary>
    void OnEnable()
    {
        _topBarController.RegisterBack(BackPressed);

        // State is reset before UpdateLabels, which reads it to choose between the spin button and
        // the get-more-spins button.
        _state = RoulleteState.STOPPED;
        UpdateButtonLabel();

        _cellList = new List<GameObject>();

        UpdateLabels(0);
        SetUpRoullete();

        DisableFX();

        App.User.EventLotteryTickesChanged += UpdateLabels;

        _rewardLabel.SetActive(false);
    }

    private void SetUpRoullete()
    {        
        UIWidget widget = _baseCell.GetComponent<UIWidget>();

        // Duplicates in the reward list collapse to one cell each.
        int cellNum = App.User.LotteryRewardsData.Distinct().Count();

        // Middle index is ceil(n/2)-1: 5 rewards give 2, 4 give 1, and 0 rewards give -1, which
        // the next line clamps to 0.
        _middleCellIndex = (int)Mathf.Ceil((float)cellNum / 2f) - 1;
        _middleCellIndex = Mathf.Max(0, _middleCellIndex);
    
        int i = 0;

        _cellHeight = widget.localSize.y;
        // With panel y at 0, 5 cells and a cell height of 100, this is -(2 + 0.5) * 100 = -250.
        _listEndingY = _panel.transform.localPosition.y - (Mathf.Floor(cellNum / 2.0f) + 0.5f) * _cellHeight;

        List<LotteryRewardData> lotteryPrizes = App.User.LotteryRewardsData.Distinct().ToList();

        MyExtensions.Shuffle(lotteryPrizes);

        foreach (LotteryRewardData prize in lotteryPrizes)
        {
            GameObject cell = Instantiate(_baseCell) as GameObject;

            cell.SetActive(true);
            cell.GetComponent<LotteryCell>().Setup(prize);

            cell.transform.SetParent (_panel.transform);
            cell.transform.localScale = Vector3.one;
            // Cell i sits (middle - i) steps of height plus spacing above the centre line, so
            // index 0 is highest and the middle index lands on the centre; i++ advances once per
            // cell.
            cell.transform.localPosition = new Vector3(_panel.transform.localPosition.x, -_panel.transform.localPosition.y  + (_middleCellIndex - i++) * (_cellHeight  + _spacing), _panel.transform.localPosition.z);

            _cellList.Add(cell);
        }

        CreateResultCells(lotteryPrizes);
    }

    /// <summary>
    /// Creates three hidden result cells one step above, at and one step below the centre, where
    /// they cover the list when a spin ends.
    /// </summary>
    private void CreateResultCells(List<LotteryRewardData> lotteryPrizes)
    {
        _upperResultCell = Instantiate(_baseResultCell) as GameObject;
        _middleResultCell = Instantiate(_baseResultCell) as GameObject;
        _bottomResultCell = Instantiate(_baseResultCell) as GameObject;

        _upperResultCell.SetActive(false);
        _bottomResultCell.SetActive(false);
        _middleResultCell.SetActive(false);

        _upperResultCell.transform.SetParent (_panel.transform);
        _bottomResultCell.transform.SetParent (_panel.transform);
        _middleResultCell.transform.SetParent (_panel.transform); 

        _upperResultCell.transform.localScale = Vector3.one;
        _bottomResultCell.transform.localScale = Vector3.one;
        _middleResultCell.transform.localScale = Vector3.one;

        _upperResultCell.transform.localPosition = new Vector3(_panel.transform.localPosition.x, -_panel.transform.localPosition.y + ( _cellHeight + _spacing), _panel.transform.localPosition.z);
        _middleResultCell.transform.localPosition = new Vector3(_panel.transform.localPosition.x, -_panel.transform.localPosition.y, _panel.transform.localPosition.z);
        _bottomResultCell.transform.localPosition = new Vector3(_panel.transform.localPosition.x, -_panel.transform.localPosition.y  - (_cellHeight  + _spacing), _panel.transform.localPosition.z);
    }

    /// <summary>
    /// Picks the result before the wheel turns: the entry at CurrentLotteryPrize in
    /// LotteryRewardsOrder if that index exists, otherwise a random distinct reward. The upper and
    /// bottom neighbours are random other rewards, and each is removed from the pool so the three
    /// differ; the pool must still hold at least one reward at each pick.
    /// </summary>
    private void UpdateResultCells()
    {
        List<LotteryRewardData> lotteryPrizes = App.User.LotteryRewardsData.Distinct().ToList();

        int lotteryPrizeIndex = App.User.CurrentLotteryPrize;

        LotteryRewardData middleRewardData = null;

        if (lotteryPrizeIndex < App.User.LotteryRewardsOrder.Count)
        {
            middleRewardData = App.User.LotteryRewardsOrder[lotteryPrizeIndex];
        } else
        {
            middleRewardData = lotteryPrizes[UnityEngine.Random.Range(0, lotteryPrizes.Count)];
        }

        _middleResultCell.GetComponent<LotteryCell>().Setup(middleRewardData);

        lotteryPrizes.Remove(middleRewardData);

        LotteryRewardData upperRewardData = lotteryPrizes[UnityEngine.Random.Range(0, lotteryPrizes.Count)];
        lotteryPrizes.Remove(upperRewardData);

        LotteryRewardData bottomRewardData = lotteryPrizes[UnityEngine.Random.Range(0, lotteryPrizes.Count)];

        _upperResultCell.GetComponent<LotteryCell>().Setup(upperRewardData);
        _bottomResultCell.GetComponent<LotteryCell>().Setup(bottomRewardData);
    }

    private void ShowResultCells(bool show)
    {
        _upperResultCell.SetActive(show);
        _bottomResultCell.SetActive(show);
        _middleResultCell.SetActive(show);
    }

    /// <summary>
    /// Destroys every roulette cell and result cell and nulls the result references, so result
    /// cells exist only while the screen is enabled.
    /// </summary>
    private void ClearRoullete()
    {
        foreach ( GameObject cell in _cellList)
        {
            Destroy(cell);
        }
        
        _cellList.Clear();

        Destroy ( _upperResultCell);
        Destroy ( _middleResultCell);
        Destroy ( _bottomResultCell);

        _bottomResultCell = _middleResultCell = _upperResultCell = null;

    }

    private enum RoulleteState { STOPPED, SPINNING, STOPPING, ClOSED };

    void OnDisable()
    {
        ClearRoullete();

        _topBarController.UnregisterBack(BackPressed);

        // Unsubscribing from App.User is skipped once the App singleton is no longer valid.
        if (Framework.Singleton<App>.IsValid)
        {
            App.User.EventLotteryTickesChanged -= UpdateLabels;
        }

    }
    
    void UpdateLabels(int total)
    {
        _spinsLeftLabel.text = Localization.Get("LotterySpinsLeftLabel") + App.User.LotteryTickets;

        // The spin button stays visible during SPINNING even at zero tickets, so a spin on the
        // last ticket can still be stopped.
        if (App.User.LotteryTickets > 0 || _state == RoulleteState.SPINNING)
        {
            _spinButton.SetActive(true);
            _getMoreSpinsButton.SetActive(false);
            
            _spinsLeftLabel.color = new Color(254 / 255f, 102 / 255f, 0);
        } else
        {
            _spinButton.SetActive(false);
            _getMoreSpinsButton.SetActive(true);

            _spinsLeftLabel.color = new Color(65 / 255f, 206 / 255f, 102 / 255f);
        }
    }

    /// <summary>
    /// Closing is refused while spinning or stopping, so Close cannot hide the screen before the
    /// result is awarded.
    /// </summary>
    public void Close()
    {
        if (_state == RoulleteState.SPINNING || _state == RoulleteState.STOPPING)
        {
            return;
        }

        _state = RoulleteState.ClOSED;


        Hide();

        if (EventLotteryClosed != null)
        {
            EventLotteryClosed();
        }
    }

    /// <summary>
    /// In STOPPED with a ticket, it hides the old results, preselects new ones, clears highlights,
    /// spends one ticket and starts the looping spin sound. In SPINNING, it enters STOPPING, shows
    /// the effect and disables the button for two seconds. Presses in any other state do nothing.
    /// </summary>
    public void Spin()
    {
        if (_state == RoulleteState.STOPPED)
        {
            if (App.User.LotteryTickets > 0)
            {
                ShowResultCells(false);
                // Result cells are filled before the spin, so RoulleteEnd only has to show them.
                UpdateResultCells();
                
                StopCellAnimations();
                _state = RoulleteState.SPINNING;

                UpdateButtonLabel();
                
                // State is already SPINNING here, so if this decrement leads to a label refresh,
                // the button stays visible at zero tickets.
                App.User.LotteryTickets -= 1;
                audio.clip = _spinSound;
                audio.loop = true;
                audio.Play();
            }
            
        } else if (_state == RoulleteState.SPINNING)
        {
            _state = RoulleteState.STOPPING;
            
            _lotteryFX.SetActive(true);
            
            // Invoke finds DisableFX and EnableSpinButton by these string names, so the names must
            // match the methods.
            Invoke("DisableFX", 2f);
            _spinButton.GetComponent<UIButton>().enabled = false;
            Invoke("EnableSpinButton", 2f);
        }


    }

    private void EnableSpinButton()
    {
        _spinButton.GetComponent<UIButton>().enabled = true;
    }

    public void PurchaseSpins()
    {
        // The explanatory popup appears only the first time; after that the purchase starts
        // directly. The flag is saved before the popup shows, so the popup is not shown again even
        // if it is dismissed.
        const string key = "hasShownPurchaseSpinMsg";
        
        if(PlayerPrefs.GetInt(key, 0) > 0)
        {
            StartSpinsPurchase();
        }
        else
        {
            PlayerPrefs.SetInt(key, 1);

            var msgBox = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();

            msgBox.Show();
            msgBox.Setup(Localization.Get("LotteryGetMoreSpinsTitle"),
                         Localization.Get("LotteryGetMoreSpinsMsg"),
                         Localization.Get("No"),
                         Localization.Get("Yes"));
            
            // Yes runs StartSpinsPurchase and cancel runs RemoveSpinsCallback; both paths remove
            // these two handlers, so they do not pile up across popup uses.
            msgBox.EventButtonPressed += StartSpinsPurchase;
            msgBox.EventCancelPressed += RemoveSpinsCallback;
        }

    }

    private void StartSpinsPurchase()
    {
        // The purchase result is not handled here; the labels change only through the
        // ticket-changed subscription.
        App.Store.Buy(_lotteryStoreItem, result =>
        {
        });

        RemoveSpinsCallback();
    }

    private void RemoveSpinsCallback()
    {
        var msgBox = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();

        msgBox.EventButtonPressed -= StartSpinsPurchase;
        msgBox.EventCancelPressed -= RemoveSpinsCallback;
    }

    /// <summary>
    /// While spinning, the bottom cell is moved to the top once it drops below _listEndingY. While
    /// stopping, the list keeps scrolling and moves one cell to the top each frame until the middle
    /// cell's y plus the panel's y turns positive; then every cell shifts down by that overshoot
    /// and the spin ends.
    /// </summary>
    void Update()
    {
        if (_state == RoulleteState.SPINNING)
        {
            MoveRoullete();

            GameObject lastCell = _cellList[_cellList.Count - 1];
            Vector3 pos = lastCell.transform.localPosition;
            
            if (pos.y < _listEndingY)
            {
                RearrangeCells();
            }


        } else if (_state == RoulleteState.STOPPING)
        {
            GameObject middleCell = _cellList[_middleCellIndex];

            Vector3 pos = middleCell.transform.localPosition;

            // For a middle cell at y 12 with the panel at 0, dy is 12, and moving every cell down
            // by 12 puts it exactly on the centre.
            float dy =  pos.y + _panel.transform.localPosition.y;

            if (dy > 0)
            {
                MoveRoullete(dy);
                
                _state = RoulleteState.STOPPED;

                audio.Stop();

                UpdateButtonLabel();
                RoulleteEnd();

            } else
            {
                MoveRoullete();
                RearrangeCells();
            }
        }
    }

    /// <summary>
    /// Puts the bottom cell one step above the top cell and moves it to index 0, so the list stays
    /// ordered from top to bottom and _middleCellIndex still means the cell at that position.
    /// </summary>
    private void RearrangeCells()
    {
        GameObject lastCell = _cellList[_cellList.Count - 1];
        GameObject firstCell = _cellList[0];
        lastCell.transform.localPosition = new Vector3(lastCell.transform.localPosition.x, firstCell.transform.localPosition.y +  (_cellHeight + _spacing), lastCell.transform.localPosition.z);

        _cellList.Remove(lastCell);
        _cellList.Insert(0, lastCell);
    }

    /// <summary>
    /// Shows the preselected result cells, animates and awards the middle one, and advances
    /// CurrentLotteryPrize so the next spin uses the next scheduled prize.
    /// </summary>
    void RoulleteEnd()
    {
        ShowResultCells(true);
      
        LotteryCell prizeCell = _middleResultCell.GetComponent<LotteryCell>();

        prizeCell.Animate();

        prizeCell.Award();

        audio.loop = false;
        audio.PlayOneShot(_stopSound);

        ShowRewardDescription(prizeCell.Name);

        App.User.CurrentLotteryPrize += 1;
        // Saves right after the award, so both the prize and the advanced index are stored.
        App.SaveGame();

        UpdateLabels(0);
    }

    
    /// <summary>
    /// The tweens are rewound and replayed before the label is shown; OnRewardDescriptionEnd hides
    /// it again.
    /// </summary>
    void ShowRewardDescription(string rewardName)
    {
        _rewardLabel.GetComponent<UILabel>().text = Localization.Get("LotteryRewardLabel")  + "\n" + rewardName;

        var tweens = _rewardLabel.GetComponents<UITweener>();

        foreach (var tween in tweens )
        {
            tween.ResetToBeginning();
            tween.PlayForward();
        }
        
        _rewardLabel.SetActive(true);

    }

    public void OnRewardDescriptionEnd()
    {
        _rewardLabel.SetActive(false);
    }

    void MoveRoullete()
    {
        foreach (GameObject cell in _cellList)
        {
            // Speed is _spinSpeed * 2000 local units per second scaled by frame time, so 0.5 moves
            // cells 1000 units per second.
            cell.transform.localPosition = new Vector3 (cell.transform.localPosition.x, cell.transform.localPosition.y - Time.deltaTime * _spinSpeed * 2000, cell.transform.localPosition.z);
        }
    }

    void MoveRoullete(float dy)
    {
        foreach (GameObject cell in _cellList)
        {
            cell.transform.localPosition = new Vector3 (cell.transform.localPosition.x, cell.transform.localPosition.y - dy, cell.transform.localPosition.z);
        }
    }

    void DisableFX()
    {
        _lotteryFX.SetActive(false);
    }

    /// <summary>
    /// The result cells are included because they may still show the previous win's highlight.
    /// </summary>
    void StopCellAnimations()
    {
        foreach (GameObject cell in _cellList)
        {
            cell.GetComponent<LotteryCell>().StopAnimations();
        }

        _middleResultCell.GetComponent<LotteryCell>().StopAnimations();
        _bottomResultCell.GetComponent<LotteryCell>().StopAnimations();
        _upperResultCell.GetComponent<LotteryCell>().StopAnimations();
    }

    /// <summary>
    /// Does nothing while the info popup is active, so back does not close the lottery behind an
    /// open popup.
    /// </summary>
    public void BackPressed()
    {
        var msgBox = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();

        if (msgBox.IsActive())
        {
            return;
        }

        Close();
    }
}
