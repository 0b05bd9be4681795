using System;

namespace QuestNotesClientHtml.Utility
{
	/// <summary>
	/// 数学系、数計算系操作の効率化に使います
	/// </summary>
	public class MathUtility
	{
		/// <summary>
		/// 切り捨て
		/// </summary>
		/// <param name="dValue">切り捨て対象の数値</param>
		/// <param name="iDigits">丸める桁数</param>
		/// <returns>切り捨てた結果</returns>
		public static double ToRoundDown(double dValue, int iDigits)
		{
			double dCoef = System.Math.Pow(10, iDigits);

			// Truncates toward zero at iDigits decimals: 1.239 gives 1.23 and -1.239 gives -1.23.
			return dValue > 0
				? (System.Math.Floor(dValue*dCoef)/dCoef)
				: (System.Math.Ceiling(dValue*dCoef)/dCoef);
		}
	}
}
