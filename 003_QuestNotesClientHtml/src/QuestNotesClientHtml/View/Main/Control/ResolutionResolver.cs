/*
 * Converts layout sizes designed for a 945 by 500 base screen into sizes for the actual screen.
 * Each axis rate is the screen size divided by the base and is computed on first use. For example,
 * a screen width of 1890 gives a rate of 2, so GetX(10) returns 20.
 */
using PhoneGapSharpCore;
using QuestNotesClientHtml.Utility;

namespace QuestNotesClientHtml.View.Main.Control
{
  /// <summary>
  /// 解像度換算
  /// </summary>
  public static class ResolutionResolver
  {
    /// <summary>
    /// 下端から開ける余白
    /// </summary>
    public const int MarginBottom = 100;


    const double BaseWidht = 945;

    const double BaseHeight = 500;

    /// <summary>
    /// Zero means the rate has not been computed yet. A rate that computes to zero is computed
    /// again on each call.
    /// </summary>
    static double _rateX;

    static double _rateY;



    #region Privet Method

    /// <summary>
    /// 基準値と比較した時の横幅の倍率を取得
    /// </summary>
    /// <returns></returns>
    static void SetRateX()
    {
      _rateX = MathUtility.ToRoundDown(Screen.Width / BaseWidht, 3);
    }

    /// <summary>
    /// 基準値と比較した時の縦幅の倍率を取得
    /// </summary>
    /// <returns></returns>
    static void SetRateY()
    {
      _rateY = MathUtility.ToRoundDown(Screen.Height / BaseHeight, 3);
    }


    #endregion

    /// <summary>
    /// 換算された横幅処理後の実サイズを取得
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static double GetX(double value)
    {
      if (_rateX == 0)
      {
        SetRateX();
      }
      return value * _rateX;
    }

    /// <summary>
    /// 換算された縦幅処理後の実サイズを取得
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static double GetY(double value)
    {
      if (_rateY == 0)
      {
        SetRateY();
      }
      return value * _rateY;
    }

    /// <summary>
    /// Returns only the horizontal rate; callers scaling both axes uniformly use the width ratio.
    /// </summary>
    public static double GetRate()
    {
      if (_rateX == 0)
      {
        SetRateX();
      }
      return _rateX;
    }
  }
}
