using TMPro;
using UnityEngine;

/// <summary>
/// The player's coins and diamonds, kept in CloudVariables and shown on the top bar.
/// </summary>
public class PlayerManager : MonoBehaviour
{
    public static PlayerManager Instance { get; private set; }

    [SerializeField] private TextMeshProUGUI lblCoins;
    [SerializeField] private TextMeshProUGUI lblDiamonds;
    [SerializeField] private TextMeshProUGUI lblIdleCash;
    [SerializeField] private IdleTimer idleTimer;

    private double m_idleCash;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        updateCoinsLabel();
        updateDiamondsLabel();
        updateIdleCash();
    }

    public void addCoins(double amount)
    {
        CloudVariables.PlayerCoins += amount;
        updateCoinsLabel();
    }

    public void removeCoins(double amount)
    {
        CloudVariables.PlayerCoins -= amount;
        updateCoinsLabel();
    }

    public double getPlayerMoney()
    {
        return CloudVariables.PlayerCoins;
    }

    public void addDiamonds(double amount)
    {
        CloudVariables.PlayerDiamonds += amount;
        updateDiamondsLabel();
    }

    public void removeDiamonds(double amount)
    {
        CloudVariables.PlayerDiamonds -= amount;
        updateDiamondsLabel();
    }

    public double getPlayerDiamonds()
    {
        return CloudVariables.PlayerDiamonds;
    }

    public void addUpgrade()
    {
        CloudVariables.TotalUpgrades++;
    }

    /// <summary>
    /// Idle cash per second: 10% of the slowest stage, as IdleTimer computes it for one second.
    /// </summary>
    public void updateIdleCash()
    {
        m_idleCash = idleTimer.getTotalIdleCash(1);
        lblIdleCash.SetText(BigNumberFormatter.shortNotation(m_idleCash) + "/s");
    }

    public double getIdleCash()
    {
        return m_idleCash;
    }

    private void updateCoinsLabel()
    {
        lblCoins.SetText(BigNumberFormatter.shortNotation(CloudVariables.PlayerCoins));
    }

    private void updateDiamondsLabel()
    {
        lblDiamonds.SetText(BigNumberFormatter.shortNotation(CloudVariables.PlayerDiamonds));
    }
}
