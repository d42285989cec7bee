/*
 * Holds the city's population and its three resource counts and keeps their on-screen numbers,
 * progress bar and blinking icons in step with them. Other code queues changes through Add and
 * AddPopulation, and Update applies the queued deltas once per frame and slides the displayed
 * numbers. When any resource moved, or Invalidate was called, Update asks GameSceneManager to
 * recompute what can be purchased. InitializeCityResources resets everything to starting values,
 * and the SetNext methods show a preview of values after a pending change, which ClearNexts hides
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;
using Mathf = UnityEngine.Mathf;
using ELDETEC.Tween;

public class CityResources : SingletonMonoBehaviour<CityResources>
{
    [SerializeField]
    protected Text nextLevelPopulationText;

    // 町の人
    [SerializeField]
    protected SlideNumberEffectController populationTextEffect;

    [SerializeField]
    protected SlideNumberEffectController[] amountTexts;

    [SerializeField]
    protected Image[] icons;

    // 人口の増加見込み表示
    [SerializeField]
    protected Text nextPopulationText;

    [SerializeField]
    protected Text[] nextTexts;

    [SerializeField]
    protected RectTransform populationBar;

    protected int population = 0;
    /// <summary>
    /// Pending change summed by AddPopulation since the last frame; Update adds it to population
    /// and then zeroes it.
    /// </summary>
    protected int addPopulation = 0;

    public const int cGoalPopulation = 100000;
    protected float populationBarLength = 0;

    /// <summary>
    /// Per-resource flags set by SetEnableBlink and read by blink every frame.
    /// </summary>
    protected bool[]  isBlink = new bool[(int)ECityRes.num];
    /// <summary>
    /// Forces one purchasable-state recalculation on the next Update even when no resource changed.
    /// </summary>
    protected bool isInvalidated = false;

    public int Population
    {
        get
        {
            return population;
        }
        set
        {
            population = value;
        }
    }

    /// <summary>
    /// Indexed by (int)ECityRes; amountTexts, icons and nextTexts are indexed the same way, so each
    /// needs at least ECityRes.num entries.
    /// </summary>
    protected int[] amounts = new int[(int)ECityRes.num];
    /// <summary>
    /// Deltas queued by Add; several calls in one frame accumulate and are applied together.
    /// </summary>
    protected int[] addAmounts = new int[(int)ECityRes.num];

    public int Coin
    {
        get
        {
            return amounts[(int)ECityRes.coin];
        }
        set
        {
            amounts[(int)ECityRes.coin] = value;
        }
    }

    public int Wood
    {
        get
        {
            return amounts[(int)ECityRes.wood];
        }
        set
        {
            amounts[(int)ECityRes.wood] = value;
        }
    }

    public int Screw
    {
        get
        {
            return amounts[(int)ECityRes.screw];
        }
        set
        {
            amounts[(int)ECityRes.screw] = value;
        }
    }

    public void Invalidate()
    {
        isInvalidated = true;
    }

    public bool IsOverGoalPopulation()
    {
        return this.population >= CityResources.cGoalPopulation;
    }

    protected void Start()
    {
        populationBarLength = populationBar.sizeDelta.x;
        this.InitializeCityResources();
        // InitializeCityResources does not set this flag, so clearing it here discards any
        // Invalidate made before Start.
        isInvalidated = false;

        ClearNexts();
    }

    protected void Update()
    {
        // Starts from the external Invalidate request and is set again by any resource that
        // changes this frame.
        var is_invalidated = false;
        is_invalidated |= isInvalidated;

        // 資材の更新
        for (int i = 0; i < (int)ECityRes.num; i++)
        {
            // A coin count of 100 with 30 queued becomes 130 and the delta is zeroed, so it is
            // applied exactly once; the sound flag is turned on only for positive deltas.
            if (addAmounts[i] != 0)
            {
                amounts[i] += addAmounts[i];
                amountTexts[i].SlideToNumber(amounts[i]);
                amountTexts[i].IsEnableSe = addAmounts[i] > 0;
                addAmounts[i] = 0;

                is_invalidated = true;
            }
        }

        // 人口の更新
        if (addPopulation != 0)
        {
            // Population changes refresh the text and bar but do not by themselves trigger the
            // purchasable recalculation.
            population += addPopulation;

            populationTextEffect.SlideToNumber(population);
            populationTextEffect.IsEnableSe = addPopulation > 0;

            updatePopulationBar();
            addPopulation = 0;
        }

        if (is_invalidated)
        {
            // Runs at most once per frame, however many resources changed.
            GameSceneManager.Instance.CalcPurchasableState();
            isInvalidated = false;
        }

        blink();
    }

    public void InitializeCityResources()
    {
        // Starting at 1 rather than 0 makes CalcPopulationToDiamond return 0 instead of taking the
        // log of 0.
        population = 1;
        Coin = GameVariables.Instance.FirstResAmount;
        Wood = GameVariables.Instance.FirstResAmount;
        Screw = GameVariables.Instance.FirstResAmount;

        for (int i = 0; i < (int)ECityRes.num; i++)
        {
            addAmounts[i] = 0;
            isBlink[i] = false;
        }
        addPopulation = 0;

        // Pushes the reset values to every number display, then refreshes the next-level label and
        // the bar.
        updateNumberTexts();
        updatePopulationBar();
    }

    protected void updatePopulationBar()
    {
        // パーセンテージ表出
        var rate = GameVariables.Instance.GetPopulationRate(population);
        {
            // The rate from GetPopulationRate becomes the bar's x scale; only x changes, and the
            // new scale goes to TwScale with a 0.3 duration.
            var scale00 = populationBar.localScale;
            scale00.x = rate;
            populationBar.TwScale(scale00, 0.3f);
        }
    }

    public void UpdateNextPopulation()
    {
        var next_level_pop = GameVariables.Instance.GetNextLevelPopulation();
        nextLevelPopulationText.text = next_level_pop.ToString();

        // パーセンテージ表出
        updatePopulationBar();
    }

    public void UpdateNumberTexts()
    {
        updateNumberTexts();
    }

    protected void updateNumberTexts()
    {
        populationTextEffect.SetNumber(population);

        for(int i=0; i<(int)ECityRes.num; i++)
        {
            amountTexts[i].SetNumber(amounts[i]);
        }

        UpdateNextPopulation();
    }

    /// <summary>
    /// Only queues the delta, so GetResAmount returns the old value until the next Update applies
    /// it.
    /// </summary>
    public void Add(ECityRes r, int i)
    {
        addAmounts[(int)r] += i;
    }

    public void AddPopulation(int i)
    {
        addPopulation += i;
    }

    public int GetResAmount(ECityRes res)
    {
        return amounts[(int)res];
    }

    /// <summary>
    /// Writes the amount directly, bypassing the queue, the display update and the purchasable
    /// recalculation.
    /// </summary>
    public void SetResAmount(ECityRes res, int a)
    {
        amounts[(int)res] = a;
    }

    public void SetNextPopulation(int income)
    {
        // An income of 0 hides the preview; any other value shows population plus income under an
        // arrow, in the plus color even when income is negative.
        if (income != 0)
        {
            nextPopulationText.gameObject.SetActive(true);
            nextPopulationText.text = "↓\n" + (this.population + income).ToString();
            nextPopulationText.color = cNextPlusColor;
        }
        else
        {
            nextPopulationText.gameObject.SetActive(false);
        }
    }

    public void SetNextRes(ECityRes res, int balance)
    {
        nextTexts[(int)res].gameObject.SetActive(true);
        nextTexts[(int)res].text = "↓\n" + (GetResAmount(res) + balance).ToString();
        // Color follows the sign of balance: with 50 wood and a balance of -20 the label reads 30
        // in the minus color, and a balance of 0 uses the neutral color.
        nextTexts[(int)res].color = balance > 0 ? cNextPlusColor : (balance == 0 ? cNextNeutralColor : cNextMinusColor);
    }

    public void ClearNexts()
    {
        nextPopulationText.gameObject.SetActive(false);
        foreach (var text in nextTexts)
        {
            text.gameObject.SetActive(false);
        }
    }

    public int CalcPopulationToDiamond()
    {
        // The squared base-10 log is scaled by 12.8: 100000 people give 5 × 5 × 12.8 = 320, and
        // 1000 give 3 × 3 × 12.8 = 115.2, truncated to 115.
        var lg = Mathf.Log(this.Population, 10);         // 100000 の場合 5
        return (int)(lg * lg * 12.8f);
    }

    protected Color cAddColor = ELDETEC.Utils.GetRgbColor(0xaaaaffff);
    protected Color cSubColor = ELDETEC.Utils.GetRgbColor(0xffaaaaff);

    protected Color cNextPlusColor = ELDETEC.Utils.GetRgbColor(0xddddffff);
    protected Color cNextNeutralColor = ELDETEC.Utils.GetRgbColor(0xddddddff);
    protected Color cNextMinusColor = ELDETEC.Utils.GetRgbColor(0xffddddff);

    public void SetEnableBlink(ECityRes r, bool enable)
    {
        isBlink[(int)r] = enable;
    }

    protected void blink()
    {
        // The cosine has a two-second period, and Color.Lerp clamps negative values to white, so
        // flagged icons stay white for half of each cycle and pulse toward red in the other half.
        var p = Mathf.Cos(Time.time * Mathf.PI);
        var color = Color.Lerp(Color.white, Color.red, p);

        for (int i = 0; i < (int)ECityRes.num; i++)
        {
            if(isBlink[i])
            {
                icons[i].color = color;
            }
            else
            {
                icons[i].color = Color.white;
            }
        }
    }

    public void Dump()
    {
        Debug.Log("CityResources : " + population.ToString() + "," + Coin.ToString() + "," + Wood.ToString() + "," + Screw.ToString());
    }
}
