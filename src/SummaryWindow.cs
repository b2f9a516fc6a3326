/*
 * Shows an end-of-order summary screen: Initialize pauses game time, then fills the rating bar,
 * the NPC dialogue, the order fields and the first delivered product's fields. Paging buttons
 * cycle through the delivered products. Every tween uses SetUpdate(true) and the letter reveal
 * waits in realtime, so animations play while Time.timeScale is 0. Product fields come from a pool
 * that grows and hides entries to match each product's content count. OnBack, also reached through
 * OnDeleteWindow, records a stat, destroys the product objects, restores time scale and invokes
 * the stored callback; Initialize must run first because paging and closing read _order and
 * _finalProducts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SummaryWindow : MonoBehaviour, IWindow, IServiceLocatorComponent
{
    [ServiceLocatorComponent(true, false)] private StatsManager _statsManager;
    [ServiceLocatorComponent(true, false)] private VisualsManager _visualsManager;
    
    private List<FinalProduct> _finalProducts = new();
    /// <summary>
    /// Pool of product field instances in spawn order; PoolFields keeps the active list equal to
    /// the first N of these.
    /// </summary>
    private List<AdditionalInfoField> _spawnedFieldsProduct = new();
    private List<AdditionalInfoField> _spawnedFieldsOrder = new();
    /// <summary>
    /// Product fields currently shown; SetProductText indexes into it, so its count must match the
    /// content count.
    /// </summary>
    private List<AdditionalInfoField> _activeFieldProduct = new();

    [SerializeField] private Image _ratingStarsFilling;
    [SerializeField] private Image _ratingStarsEpicFilling;
    [SerializeField] private Image _tresholdStarsFilling;
    [SerializeField] private Transform _ratingTransform;
    [SerializeField] private TextMeshProUGUI _ratingText;
    [SerializeField] private float _duration;
    [SerializeField] private ActionStat _closeSummaryStat;
    [SerializeField] private Image _npcAvatar;
    [SerializeField] private TextMeshProUGUI _dialogueText;
    [SerializeField] private TextMeshProUGUI _npcNameText;
    [SerializeField] private AdditionalInfoField _additionalInfoFieldPrefab;
    [SerializeField] private RectTransform _productLayoutTransform;
    [SerializeField] private RectTransform _orderLayoutTransform;
    [SerializeField] private Button _leftButton;
    [SerializeField] private Button _rightButton;
    [SerializeField] private TextMeshProUGUI _pageNumber;
    [SerializeField] private TextMeshProUGUI _quantityText;
    [SerializeField] private TextMeshProUGUI _perfectText;
    [SerializeField] private LocalizedString _perfectLocalize;
    [SerializeField] private LocalizedString _noOrderLocalize;
    [SerializeField] private float _maxAnimationTime;
    [SerializeField] private Animator _orderAnimator;
    [SerializeField] private Animator _productAnimator;
    
    private UnityAction _onBack;
    private Order _order;
    /// <summary>
    /// Index into _finalProducts of the displayed product; SwitchChocolate wraps it at both ends.
    /// </summary>
    private int _produstIndex;
    private bool _isPerfect;
    /// <summary>
    /// Set once the epic fill starts, so that sequence runs at most once even though SetRatingText
    /// fires on every tween update.
    /// </summary>
    private bool _epicStart;
   
    public ServiceLocator MyServiceLocator { get; set; }
    public WindowManager Manager { get; set; }
    public GameObject MyObject => gameObject;
    public int Priority { get; set; }
    public bool IsOnTop { get; set; }
    
    public void Initialize(Order order, float rating, UnityAction onBack, List<FinalProduct> finalProducts, bool isPerfectOrder)
    {
        // Pauses gameplay while the summary is open; OnBack sets it back to 1.
        Time.timeScale = 0f;
        
        _order = order;
        _onBack = onBack;
        _produstIndex = 0;
        // Copied so later changes to the caller's list do not affect paging.
        _finalProducts = new List<FinalProduct>(finalProducts);
        _isPerfect = isPerfectOrder;
        _perfectText.text = "";
        _ratingStarsEpicFilling.fillAmount = 0f;
        _ratingStarsEpicFilling.color = _visualsManager.GetColor(ColorType.Epic);
        
        SetRatingFilling(rating);
        // Chooses the dialogue set by threshold, e.g. rating 0.7 against threshold 0.8 picks an
        // incorrect dialogue.
        SetNPCInfo(rating >= order.NPCInfo.OrderCompletionThreshold);

        SetOrderText(_order.GetInfo());
        if (_finalProducts is {Count: > 0})
        {
            SetProductText(_finalProducts[_produstIndex].GetInfoCompareToOrder(_order));
        }
        else
        {
            SetProductText(CreateNoOrderContent());
        }
        
        SetQuantityText();

        
        // With zero or one product paging is disabled and the page label shows only "1".
        if (_finalProducts == null || _finalProducts.Count <= 1)
        {
            _leftButton.interactable = false;
            _rightButton.interactable = false;
            _pageNumber.text = $"{_produstIndex + 1}";
        }
        else
        {
            // For example, three products show "1/3".
            _pageNumber.text = $"{_produstIndex + 1}/{_finalProducts.Count}";
        }
    }

    private void SetRatingFilling(float rating)
    {
        var ratingToText = 0f;
        // Clamps the rating into 0..1, so 1.25 fills the bar fully while the text still counts up
        // to 125%; the extra is shown by the epic filling.
        var fillingEnd = Mathf.InverseLerp(0, 1, rating);
        _ratingStarsFilling.fillAmount = 0f;
        // The threshold is used directly as a fill amount, so it is read as a 0..1 fraction.
        _tresholdStarsFilling.fillAmount = _order.NPCInfo.OrderCompletionThreshold;

        // Counts the text from 0 to the rating linearly while the bar fills in parallel over
        // _duration, then punches the rating transform.
        var sequence = DOTween.Sequence();
        sequence.Append(DOTween.To(() => ratingToText, x => ratingToText = x, rating, _duration)
                .SetUpdate(true)
                .SetEase(Ease.Linear)
                .OnUpdate(() => SetRatingText(ratingToText))
            );
        // Join returns the sequence, so OnComplete fires after the whole sequence, punch included,
        // before the perfect text starts.
        sequence.Join(_ratingStarsFilling.DOFillAmount(fillingEnd, _duration))
            .SetUpdate(true)
            .OnComplete(StartPerfectTextAnimation);
        sequence.Append(_ratingTransform.DOPunchScale(Vector3.one * 1.01f, 0.5f, 2))
            .SetUpdate(true);
    }

    private void StartPerfectTextAnimation()
    {
        if (!_isPerfect)
        {
            return;
        }
        
        StartCoroutine(PerfectTextAnimation());
    }
    
    private IEnumerator PerfectTextAnimation()
    {
        // Reveals one letter per step; the delay spreads _maxAnimationTime over the letters, e.g.
        // 2 seconds over 8 letters gives 0.25 seconds each.
        var fullText = (string) _perfectLocalize;
        var time = _maxAnimationTime / fullText.Length;

        foreach (var letter in fullText)
        {
            _perfectText.text += letter;
            // Realtime wait, because scaled time is stopped while the window is open.
            yield return new WaitForSecondsRealtime(time);
        }
        
        // After the reveal, shakes the text and then snaps it back to scale one.
        var sequence = DOTween.Sequence();
        sequence.Append(_perfectText.transform.DOShakeScale(1f, 0.25f, 5, 1f))
            .SetUpdate(true);
        sequence.Append(_perfectText.transform.DOScale(Vector3.one, 0.1f))
            .SetUpdate(true);
    }

    private void SetRatingEpicFilling()
    {
        if (_epicStart)
        {
            return;
        }
        
        var sequence = DOTween.Sequence();
        // Fills the epic stars in half the main duration, then shakes the rating and restores its
        // scale.
        sequence.Append(_ratingStarsEpicFilling.DOFillAmount(1, _duration / 2))
            .SetUpdate(true);
        sequence.Append(_ratingTransform.DOShakeScale(1.1f, 0.5f, 5, 1f))
            .SetUpdate(true);
        sequence.Append(_ratingTransform.DOScale(Vector3.one, 0.1f))
            .SetUpdate(true);
        _epicStart = true;
    }

    private void SetRatingText(float rating)
    {
        // P0 shows the fraction as a whole percentage, e.g. 0.85 becomes 85 percent; the symbol
        // placement follows the current culture.
        _ratingText.text = $"{rating:P0}";
        // With threshold 0.6: 0.5 is Error, 0.9 is Success and 1.1 is Epic.
        _ratingText.color = _visualsManager.GetColor(rating < _order.NPCInfo.OrderCompletionThreshold
            ? ColorType.Error
            : rating <= 1
                ? ColorType.Success
                : ColorType.Epic);

        // Starts the epic fill the first time the animated value passes 1.
        if (rating > 1 && !_epicStart)
        {
            SetRatingEpicFilling();
        }
    }

    private void SetNPCInfo(bool correctOrder)
    {
        var npc = _order.NPCInfo;
        _npcAvatar.sprite = npc.Avatar;
        _npcNameText.text = npc.Name;

        if (correctOrder)
        {
            // With a null or empty dialogue list, the dialogue text keeps its previous content.
            if (npc.CorrectDialogues is {Count: > 0})
            {
                _dialogueText.text = (string) npc.GetRandomDialogue(npc.CorrectDialogues);
            }
        }
        else
        {
            if (npc.IncorrectDialogues is {Count: > 0})
            {
                _dialogueText.text = (string) npc.GetRandomDialogue(npc.IncorrectDialogues);
            }
        }
    }

    /// <summary>
    /// Records the close stat, destroys the delivered products, restores time and then runs the
    /// callback, so the callback sees normal time.
    /// </summary>
    public void OnBack()
    {
        if (_closeSummaryStat != null)
        {
            _statsManager.AddStat(_closeSummaryStat);
        }
        
        foreach (var product in _finalProducts)
        {
            // Null entries are skipped before their objects are destroyed.
            if (product != null)
            {
                if (product.gameObject != null)
                {
                    Destroy(product.gameObject);
                }
            }
        }
        
        Time.timeScale = 1f;

        _onBack?.Invoke();
    }

    public bool CanBeClosedByManager { get; set; } = true;
    public bool ShouldActivateCursor { get; set; } = true;
    public bool ShouldDeactivateCrosshair { get; set; } = true;
    public void OnDeleteWindow()
    {
        OnBack();
    }

    private void SetQuantityText()
    {
        _quantityText.text = $"{_finalProducts.Count} / {_order.Quantity}";
        // Success colour only on an exact match; for example, 2 / 3 and 4 / 3 both show the error
        // colour.
        _quantityText.color = _finalProducts.Count == _order.Quantity
            ? _visualsManager.GetColor(ColorType.Success)                   
            : _visualsManager.GetColor(ColorType.Error);
    }

    /// <summary>
    /// Instantiates one new field per entry under the order layout and appends it to
    /// _spawnedFieldsOrder.
    /// </summary>
    public void SetOrderText(List<AdditionalInfoFieldContent> contents)
    {
        foreach (var content in contents)
        {
            var info = Instantiate(_additionalInfoFieldPrefab, _orderLayoutTransform);
            info.Initialize(content);
            _spawnedFieldsOrder.Add(info);
        }
        
        // A zero duration shows the fields at once.
        FadeActiveFields(true, 0f, _spawnedFieldsOrder);
        // Forces the layout to rebuild so the new sizes apply in the same frame.
        FixLayout(_orderLayoutTransform);
    }

    private void SetProductText(List<AdditionalInfoFieldContent> contents)
    {
        // The pool is reshaped only when the count changes; an equal count reuses the active
        // fields as they are.
        if (contents.Count != _activeFieldProduct.Count)
        {
            PoolFields(contents.Count);
        }
        
        for (var i = 0; i < contents.Count; i++)
        {
            _activeFieldProduct[i].Initialize(contents[i]);
            _activeFieldProduct[i].gameObject.SetActive(true);
        }
        
        FadeActiveFields(true, 0f, _activeFieldProduct);
        FixLayout(_productLayoutTransform);
    }

    private List<AdditionalInfoFieldContent> CreateNoOrderContent()
    {
        var contents = new List<AdditionalInfoFieldContent>();
        // A single entry holding the translated no-order text and an empty second value.
        var content = new AdditionalInfoFieldContent(TranslationKeys.Translate((string) _noOrderLocalize), string.Empty);
        contents.Add(content);
        return contents;
    }

    public void FixLayout(RectTransform rectTransform)
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
    }

    private void FadeActiveFields(bool toggle, float duration, IEnumerable<AdditionalInfoField> collection, float waitBefore = 0f)
    {
        foreach (var info in collection)
        {
            info.Toggle(toggle, duration, waitBefore);
        }
    }

    private void PoolFields(int count)
    {
        // Grows the pool first so every index below count exists.
        if (count > _spawnedFieldsProduct.Count)
        {
            SpawnFields(count);
        }
        
        for (var i = 0; i < count; i++)
        {
            if (!_activeFieldProduct.Contains(_spawnedFieldsProduct[i]))
            {
                _activeFieldProduct.Add(_spawnedFieldsProduct[i]);
                _spawnedFieldsProduct[i].gameObject.SetActive(true);
            }
        }

        // Walks down from the end to count, hiding extras; with a pool of 5 and count 3, indices 4
        // and 3 are hidden and removed from the active list.
        for (var i = _spawnedFieldsProduct.Count - 1; i >= count; i--)
        {
            if (_activeFieldProduct.Contains(_spawnedFieldsProduct[i]))
            {
                _activeFieldProduct.Remove(_spawnedFieldsProduct[i]);
            }
            _spawnedFieldsProduct[i].gameObject.SetActive(false);
        }
    }

    private void SpawnFields(int count)
    {
        // Runs only when count exceeds the pool size, so the loop stops at count; the new fields
        // are initialized later by SetProductText.
        while (_spawnedFieldsProduct.Count != count)
        {
            var info = Instantiate(_additionalInfoFieldPrefab, _productLayoutTransform);
            _spawnedFieldsProduct.Add(info);
        }
    }

    public void NextChocolate()
    {
        SwitchChocolate(true);
    }
    
    public void PreviousChocolate()
    {
        SwitchChocolate(false);
    }

    /// <summary>
    /// Wraps the index, so -1 becomes the last product and Count becomes 0; with three products,
    /// next from index 2 returns to 0.
    /// </summary>
    private void SwitchChocolate(bool next)
    {
        if (next)
        {
            _produstIndex += 1;
        }
        else
        {
            _produstIndex -= 1; 
        }

        if (_produstIndex < 0)
        {
            _produstIndex = _finalProducts.Count - 1;
        }
        else if (_produstIndex >= _finalProducts.Count)
        {
            _produstIndex = 0;
        }
        
        SetProductText(_finalProducts[_produstIndex].GetInfoCompareToOrder(_order));
        _pageNumber.text = $"{_produstIndex + 1}/{_finalProducts.Count}";
    }
}
