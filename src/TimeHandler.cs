using UnityEngine;

/// <summary>
/// Measures the length of the current play session for analytics.
/// </summary>
public class TimeHandler : MonoBehaviour
{
    public static TimeHandler Instance { get; private set; }

    private float m_sessionStartTime;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        restartSessionTimer();
    }

    public void restartSessionTimer()
    {
        m_sessionStartTime = Time.realtimeSinceStartup;
    }

    public float getSessionTime()
    {
        return Time.realtimeSinceStartup - m_sessionStartTime;
    }
}
