/*
 * Spreads a job of stepCount steps over one 0–100 progress scale and forwards the combined value,
 * along with error and result properties, to a wrapped IProgress. OnProgress reports progress
 * within the current step, PerformStep moves on to the next step, and FinalComplete finishes the
 * wrapped progress once. StepsProgress calls progress.FireComplete on every step, while
 * StepsNewProgress calls it only when the last step is reached.
 */
using System;

namespace ZALRELIN.AppData.Device
{
	/// <summary>
	/// 表示分步进度报告处理器
	/// </summary>
	public class StepsProgress : IProgress, ITaskProgresser
	{
		// 进度推进器
		private IProgress progress;
		// 总步数
		private int stepCount;
		// 当前步数
		private int currentStep;
		// 是否完成
		private bool complete;
		// 上一次进度值
		private int oldPercent;

		//进度
		private int progressPercentage;

		public StepsProgress(IProgress progress, int stepCount)
		{
			this.progress = progress;
			this.stepCount = stepCount;
			this.currentStep = 0;
		}

		/// <summary>
		/// 报告此次操作进度
		/// </summary>
		/// <param name="percent">进度值,取值在[0,100]之间的整数</param>
		public void OnProgress(int percent)
		{
			// Each step spans 100/stepCount points: with 4 steps, step 1 at 50 percent gives 25 +
			// 12.5, which truncates to 37.
			float p = 100f / stepCount;
			int c = (int)((p) * currentStep + (p) * percent / 100f);
			c = Math.Min(100, c);
			// Reported progress never goes backwards, and an unchanged value is not forwarded
			// again.
			if (oldPercent > c)
			{
				c = oldPercent;
			}
			if (oldPercent != c)
			{
				oldPercent = c;
				progressPercentage = c;
				progress.OnProgress(c);
			}
		}

		/// <summary>
		/// 是否被用户取消了
		/// </summary>
		public bool UserAbort
		{
			get
			{
				return progress.UserAbort;
			}
		}

		/// <summary>
		/// 报告已完成此次操作
		/// </summary>
		public void FireComplete()
		{
			PerformStep();
		}

		/// <summary>
		/// Guarded by the complete flag, so it does nothing when the last step has already finished
		/// the wrapped progress.
		/// </summary>
		public void FinalComplete()
		{
			if (!complete)
			{
				progress.FireComplete();
				complete = true;
			}
		}

		/// <summary>
		/// OnProgress(0) after the increment reports the step boundary, for example 50 after step 2
		/// of 4. Every call, including calls after completion, invokes progress.FireComplete once,
		/// which matches a wrapped AsyncExecuteNewTask whose TotalTasks equals stepCount.
		/// </summary>
		public virtual void PerformStep()
		{
			currentStep++;
			OnProgress(0);
			if (currentStep >= stepCount && !complete)
			{
				progress.FireComplete();
				complete = true;
				return;
			}
			progress.FireComplete();
		}

		public int CurrentStep
		{
			get
			{
				return currentStep;
			}
			protected set
			{
				currentStep = value;
			}
		}

		public string ErrorText
		{
			get
			{
				return progress.ErrorText;
			}
			set
			{
				progress.ErrorText = value;
			}
		}

		public int ErrorCode
		{
			get
			{
				return progress.ErrorCode;
			}
			set
			{
				progress.ErrorCode = value;
			}
		}

		public SyncResult SyncResult
		{
			get
			{
				return progress.SyncResult;
			}
			set
			{
				progress.SyncResult = value;
			}
		}

		public object SyncRoot
		{
			get
			{
				return progress.SyncRoot;
			}
		}

		public bool Completed
		{
			get
			{
				return complete;
			}
			protected set
			{
				complete = value;
			}
		}

		public int ProgressPercentage
		{
			get
			{
				if (Completed)
				{
					return 100;
				}
				return progressPercentage;
			}
		}
	}

	/// <summary>
	/// 表示分步进度报告处理器
	/// </summary>
	public class StepsNewProgress : StepsProgress
	{
		// 进度推进器
		private IProgress progress;
		// 总步数
		private int stepCount;

		/// <summary>
		/// The base class fields are private, so this class keeps its own copies for PerformStep to
		/// use.
		/// </summary>
		public StepsNewProgress(IProgress progress, int stepCount)
			: base(progress, stepCount)
		{
			this.progress = progress;
			this.stepCount = stepCount;
		}

		public override void PerformStep()
		{
			CurrentStep++;
			OnProgress(0);
			if (CurrentStep >= stepCount && !Completed)
			{
				progress.FireComplete();
				Completed = true;
			}
		}
	}
}
