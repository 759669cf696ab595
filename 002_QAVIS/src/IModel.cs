using System;

namespace QAVIS
{
	/// <summary>
	/// A calculation over the screen pixels under a selector. Root models (no parent) are
	/// calculated by MainForm's timer, the others by their parent.
	/// </summary>
	public interface IModel
	{
		event EventHandler Calculated;
		event EventHandler RecordingStarted;
		event EventHandler RecordingStopped;
		void Calculate();
		Selector GetSelector();
		IModel GetParentModel();
		void DisposeModel();
		void StopActivity();
		int LastSamplingTime { get; }
	}

	/// <summary>
	/// A window showing a model; every implementer is a Form.
	/// </summary>
	public interface IView
	{
		IModel GetModel();
		Selector GetSelector();
		void SetUpdateMode(bool onTimer);
		void UpdateView();
	}
}
