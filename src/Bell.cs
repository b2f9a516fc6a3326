/*
 * Swings a bell transform about its local z axis with DOTween and plays a random audio variant at
 * the end of each swing leg. Work starts or stops the bell. A start runs one wide swing to the
 * upper limit and then a two-leg sequence that rebuilds itself, with its duration and arc
 * shrinking a little each round. A stop kills the tweens, bounces the bell back to zero and
 * restores the starting range and duration.
 */
using UnityEngine;
using DG.Tweening;

public class Bell : MonoBehaviour, IPlayAudio
{
	[SerializeField]
	private Ease _easeType = Ease.InOutSine;
	[SerializeField]
	private float _duration = 3f;
	[SerializeField]
	private float _minDuration = .9f;
	[SerializeField]
	private MinMaxPair<float> _moveRange = new MinMaxPair<float>(-89f, 89f);
	[SerializeField]
	private MinMaxPair<float> _minMoveRange = new MinMaxPair<float>(-30f, 30f);
	[SerializeField]
	[Range(.1f, 1f)]
	private float _onCompleteModifier = .9999f;
	[SerializeField]
	private Transform _bell;
	[SerializeField]
	private RotateMode _rotateMode;
	[SerializeField]
	private AudioPlayer _audioPlayer;
	[SerializeField]
	private AudioSource _audioSource;
	[SerializeField]
	private AudioStorage _audioStorage;

	private Tweener _startSequence;
	private Tweener _stopSequence;

	/// <summary>
	/// Working copies of the range and duration. ResetValues sets them back to the configured
	/// values, and DecreaseDuration shrinks them each round.
	/// </summary>
	private MinMaxPair<float> _moveRangeModified = new MinMaxPair<float>(0f, 1f);
	private float _durationModified = 1f;
	private float _intensity = 1f;
	private Sequence _loopedSequence;

	private bool _isInitialized = false;
	private bool _isWorking = false;
	private bool _canWork = false;

	private void Start()
	{
		Initialize();
		ResetValues();
	}

	private void RestartBell()
	{
		Work(false, 0f);
		Initialize();
		Work(true, _intensity);
	}

	private void StopBell() 
	{
		Work(false, 0f);
	}

	/// <summary>
	/// _isInitialized is set only when a bell transform is assigned. PlayAnimation and
	/// StopAnimation need both flags, so without a bell, Work changes only _intensity.
	/// </summary>
	private void Initialize(float intensity = 1f)
	{
		_intensity = intensity;

        if (_bell == null)
        {
            _canWork = false;
            return;
        }
        _canWork = true;
        _isInitialized = true;
	}

	private void StartSequence()
	{
		_loopedSequence = DOTween.Sequence();
		DecreaseDuration();
		// Each leg lasts a third of the shrunk duration, and intensity scales both the time and
		// the angle. With the defaults and intensity 1, the first round goes to about -88.99 and
		// then 88.99 degrees, each leg taking about 0.99 s (2.9997 * 0.33).
		_loopedSequence.Append(_bell.DOLocalRotate(new Vector3(0f, 0f, _moveRangeModified.Min * _intensity), _durationModified * .33f * _intensity, _rotateMode).SetEase(_easeType).OnComplete(PlayAudio));
		_loopedSequence.Append(_bell.DOLocalRotate(new Vector3(0f, 0f, _moveRangeModified.Max * _intensity), _durationModified * .33f * _intensity, _rotateMode).SetEase(_easeType).OnComplete(PlayAudio));
		// Rebuilding the sequence on completion keeps the swing looping, with DecreaseDuration
		// applied once per round.
		_loopedSequence.OnComplete(StartSequence);
	}

    private void DecreaseDuration()
    {
        // Multiplying by the modifier moves each value toward zero, and the clamps set the floors.
        // Duration stays within [_minDuration, _duration], Min within [-89, -30] and Max within
        // [30, 89]. At .9999 per round, the arc takes about 10,900 rounds to narrow from 89 to 30.
        _durationModified = Mathf.Clamp(_durationModified * _onCompleteModifier, _minDuration, _duration);
        _moveRangeModified.Min = Mathf.Clamp(_moveRangeModified.Min * _onCompleteModifier, _moveRange.Min, _minMoveRange.Min);
        _moveRangeModified.Max = Mathf.Clamp(_moveRangeModified.Max * _onCompleteModifier, _minMoveRange.Max, _moveRange.Max);
    }

    private void PlayAudio()
	{
		if(_audioPlayer == null) { return; }
		if(_audioSource == null) { return; }
		if(_audioStorage == null) { return; }
		((IPlayAudio)this).PlayOneShotWithAudioSourceSetting(_audioPlayer, _audioSource, _audioStorage.GetRandomAudioEventVariant());
	}

	public void Work(bool state = true, float intensity = 1f)
	{
		_intensity = intensity;
		if(state)
		{
			PlayAnimation();
		}
		else
        {
			StopAnimation();
        }
	}

	private void PlayAnimation()
	{
		if(!_isInitialized) { return; }
		if(!_canWork) { return; }
		if(_isWorking) { return; }
		_isWorking = true;
		// The opening swing goes to the Max limit over half of _duration, both scaled by
		// intensity. It hands over to the loop only when it completes.
		_startSequence = _bell.DOLocalRotate(new Vector3(0f, 0f, _moveRange.Max * _intensity), _duration * .5f * _intensity, _rotateMode).SetEase(_easeType).OnComplete(StartSequence);
	}

	private void StopAnimation()
	{
		if(!_isInitialized) { return; }
		if(!_canWork) { return; }
		if(!_isWorking) { return; }
		_isWorking = false;
		// Kills the loop and every tween on the bell transform, including an opening swing still
		// in progress, before tweening back to zero. ResetValues runs only when that return tween
		// completes.
		_loopedSequence.SetLoops(0);
		_loopedSequence.Pause();
		_loopedSequence.Kill();
		_bell.DOKill();
		_bell.DOLocalRotate(new Vector3(0f, 0f, 0f), _duration * .7f, _rotateMode).SetEase(Ease.OutBounce).OnComplete(ResetValues);
	}

	private void ResetValues()
	{
		_moveRangeModified.Min = _moveRange.Min;
		_moveRangeModified.Max = _moveRange.Max;
		_durationModified = _duration;
	}
}
