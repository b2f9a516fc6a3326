/*
 * Drives an airship's propeller animation and audio: it starts at a serialized position, and while
 * propellers are toggled on, a coroutine samples horizontal speed every 0.1 seconds to feed the
 * animator and switch propeller sounds. The engine and four propeller sources play variants from
 * their audio storages through the shared audio player. The arrival, departure, use and start
 * hooks do nothing here and are virtual for subclasses.
 */
using UnityEngine;

public class Zeppelin : MonoBehaviour, IServiceLocatorComponent
{
    [ServiceLocatorComponent(true)] protected NotificationsSystem _notificationsSystem;
    [ServiceLocatorComponent(true)] protected ShopManager _shopManager;
    [ServiceLocatorComponent(true)] protected ZeppelinManager _zeppelinManager;

    [ServiceLocatorComponent(true)] protected AudioPlayer _audioPlayer;
    
    [SerializeField] protected Vector3 _startPos;

    [SerializeField] protected Animator _animator;

    [SerializeField] protected AudioSource _audioSourceEngine;
    [SerializeField] protected AudioStorage _audioStorageEngine;
    
    [SerializeField] protected AudioSource _audioSourcePropellerLT;
    [SerializeField] protected AudioStorage _audioStoragePropellerLT;
    
    [SerializeField] protected AudioSource _audioSourcePropellerLB;
    [SerializeField] protected AudioStorage _audioStoragePropellerLB;
    
    [SerializeField] protected AudioSource _audioSourcePropellerRT;
    [SerializeField] protected AudioStorage _audioStoragePropellerRT;
    
    [SerializeField] protected AudioSource _audioSourcePropellerRB;
    [SerializeField] protected AudioStorage _audioStoragePropellerRB;

    private bool _propellers;
    private Coroutine _speedCalculate;

    public ServiceLocator MyServiceLocator { get; set; }

    public Vector3 StartPos => _startPos;

    private void Awake()
    {
        // Set in Awake so the zeppelin begins at _startPos.
        transform.position = _startPos;
    }

    public virtual void OnStartZeppelin()
    {
        
    }

    public void TogglePropellersAnimation(bool toggle)
    {
        _propellers = toggle;
        if (_propellers)
        {
            PlayAudioPropeller();
            // Starts sampling; the loop keeps going while _propellers stays true.
            _speedCalculate = StartCoroutine(SpeedCalculate());
        }
        else if (_speedCalculate != null)
        {
            // Turning off acts only once a coroutine has been started; stopping it here ends the
            // loop before its closing Speed reset.
            StopAudioPropeller();   
            StopCoroutine(_speedCalculate);
        }
    }

    private System.Collections.IEnumerator SpeedCalculate()
    {
        while (_propellers)
        {
            // Start of the sample; only X and Z are compared below, so climbing or descending does
            // not count as speed.
            Vector3 oldPosition = transform.position;
            yield return new WaitForSeconds(0.1f);
            // Speed is the distance covered in 0.1 s: moving 5 units sets animator Speed to 2.5
            // and keeps propeller audio on, while moving 2 gives 1 and stops it.
            float speed = Vector3.Distance(new Vector3(oldPosition.x, 0, oldPosition.z), new Vector3(transform.position.x, 0, transform.position.z));
            _animator.SetFloat("Speed", speed / 2f);
            // Audio is re-checked on every sample, so it switches whenever the speed crosses 3.
            if (speed <= 3)
            {
                StopAudioPropeller();
            }
            else
            {
                PlayAudioPropeller();
            }
        }
        // Reached only when the loop exits because _propellers became false.
        _animator.SetFloat("Speed", 0);
    }

    public virtual void StartOpenAnimation(string triggerName)
    {
        _animator.SetTrigger(triggerName);
    }

    public virtual void ZeppelinArrived()
    {
        
    }

    public virtual void ZeppelinFlewAway()
    {
        
    }

    public virtual void UseZeppelin()
    {
        
    }
    
    public void PlayAudio()
    {
        PlayAudioPropeller();
        PlayAudioEngine();
        
    }

    public void StopAudio()
    {
        StopAudioEngine();
        StopAudioPropeller();
    }

    protected void PlayAudioEngine()
    {
        // A missing player, source or storage makes this a silent no-op.
        if (_audioPlayer == null || _audioSourceEngine == null || _audioStorageEngine == null)
        {
            return;
        }
        // A variant is requested from the storage on each call.
        _audioPlayer.PlayEvent(_audioStorageEngine.GetRandomAudioEventVariant(), _audioSourceEngine);
    }
    
    protected void StopAudioEngine()
    {
        if (_audioPlayer == null || _audioSourceEngine == null || _audioStorageEngine == null)
        {
            return;
        }
        _audioPlayer.StopAudio(_audioSourceEngine);
    }
    
    protected void PlayAudioPropeller()
    {
        // All eight references must be set; if any one is missing, none of the four propellers
        // plays.
        if (_audioPlayer == null ||
            _audioSourcePropellerLT == null || _audioStoragePropellerLT == null ||
            _audioSourcePropellerLB == null || _audioStoragePropellerLB == null ||
            _audioSourcePropellerRT == null || _audioStoragePropellerRT == null ||
            _audioSourcePropellerRB == null || _audioStoragePropellerRB == null)
        {
            return;
        }
        _audioPlayer.PlayEvent(_audioStoragePropellerLT.GetRandomAudioEventVariant(), _audioSourcePropellerLT);
        _audioPlayer.PlayEvent(_audioStoragePropellerLB.GetRandomAudioEventVariant(), _audioSourcePropellerLB);
        _audioPlayer.PlayEvent(_audioStoragePropellerRT.GetRandomAudioEventVariant(), _audioSourcePropellerRT);
        _audioPlayer.PlayEvent(_audioStoragePropellerRB.GetRandomAudioEventVariant(), _audioSourcePropellerRB);
    }
    
    protected void StopAudioPropeller()
    {
        // Uses the same all-or-nothing guard as PlayAudioPropeller.
        if (_audioPlayer == null ||
            _audioSourcePropellerLT == null || _audioStoragePropellerLT == null ||
            _audioSourcePropellerLB == null || _audioStoragePropellerLB == null ||
            _audioSourcePropellerRT == null || _audioStoragePropellerRT == null ||
            _audioSourcePropellerRB == null || _audioStoragePropellerRB == null)
        {
            return;   
        }
        _audioPlayer.StopAudio(_audioSourcePropellerLT);
        _audioPlayer.StopAudio(_audioSourcePropellerLB);
        _audioPlayer.StopAudio(_audioSourcePropellerRT);
        _audioPlayer.StopAudio(_audioSourcePropellerRB);
    }
}
