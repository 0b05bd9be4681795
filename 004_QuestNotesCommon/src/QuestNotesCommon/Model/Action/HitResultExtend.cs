/*
 * Extension methods on HitResult that sort each result into hit or not hit and map that split to a
 * check-mark expression or an icon path. IsHit decides the split, using IsFailed for the failure
 * reasons, and both display methods depend only on IsHit.
 */
using System;
using QuestNotesCommon.Dependency;

namespace QuestNotesCommon.Model.Action
{
	public static class HitResultExtend
	{
		/// <summary>
		/// Miss, Fumble, Interrupt and every value IsFailed accepts return false; any other value,
		/// including one listed in neither method, counts as a hit.
		/// </summary>
		public static bool IsHit(this HitResult hitType)
		{
			switch (hitType) {
			case HitResult.Miss:
			case HitResult.Fumble:
			case HitResult.Interrupt:
                return false;
			default:
                if (hitType.IsFailed())
                    return false;

                return true;
			}
		}

		/// <summary>
		/// Exactly the seven FailedBy reasons return true; Miss, Fumble and Interrupt are handled
		/// separately in IsHit.
		/// </summary>
		public static bool IsFailed(this HitResult hitType)
		{
			switch (hitType) {
			case HitResult.FailedByRange:
			case HitResult.FailedByObject:
			case HitResult.FailedBySP:
			case HitResult.FailedByAP:
			case HitResult.FailedByWill:
			case HitResult.FailedByCondition:
            case HitResult.FailedByTarget:
                return true;
            default:
                return false;
			}
		}

		public static string ToExpression(this HitResult hitType)
		{
			if (hitType.IsHit()) {
				return "[icon:check:success]";
			} else {
				return "[icon:check:faild]";
			}
		}

		public static string ToIconPath(this HitResult hitType)
		{
			if (hitType.IsHit ()) {
				// The path is resolved through DependencyUtility.Current rather than returned as a
				// fixed string.
				return DependencyUtility.Current.GetResourcePath("Image/accepted_48.png");
			} else {
				return DependencyUtility.Current.GetResourcePath("Image/cancel_48.png");
			}
		}
	}
}
