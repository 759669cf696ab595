/*
 * Wraps a native one-dimensional signal and spectrum processor reached through m_ptr, keeping the
 * managed settings and result buffers that go with it. Smoothing properties normalise their input
 * and then push the matching mode, window and mask to the native side. Interpolation state
 * (m_intpLeft, m_intpRight, m_intpN) sets a window of source indices stretched to m_intpN output
 * samples; it sizes the spectrum buffers and is used by the index conversions in
 * ZeroFrequencyIndex, Period and Phase. A scaleogram created here reports back through its
 * Calculated event, which fills the reconstructed spectrum used when saving.
 */
using System;

namespace QAVIS {

public class Generic1d
{
	protected int m_smoothingMethod;
	public const int SM_NONE = 0;
	public const int SM_RECTANGULAR = 1;
	public const int SM_TRIANGULAR = 2;
	protected int m_smoothingWindowS;
	protected int m_smoothingWindowF;
	protected float[] m_resultS;
	protected float[] m_resultF;
	protected float[] m_resultFR;
	protected float m_min;
	protected float m_max;
	protected int m_length;
	protected bool m_calcStats;
	protected float[] m_stats;
	protected bool m_calcHist;
	protected int[] m_hist;

	protected IntPtr m_ptr;
	public bool m_getSource;
	protected bool m_decibels;
	protected Scaleogram m_scaleogram;
	protected int m_maxIndex;
	protected int m_intpLeft, m_intpRight, m_intpN;
	protected bool m_interpolate;

	[System.Runtime.InteropServices.DllImport("QAVISwin32.dll")]
    protected static extern int CGeneric1dReadStatus(IntPtr ptr);
	[System.Runtime.InteropServices.DllImport("QAVISwin32.dll")]
	protected static extern void CGeneric1dSourceSmoothing(IntPtr ptr, 
		int smS, int wS, [System.Runtime.InteropServices.In] 
		[System.Runtime.InteropServices.Out] float[] maskS);
	[System.Runtime.InteropServices.DllImport("QAVISwin32.dll")]
	protected static extern void CGeneric1dSpectrumSmoothing(IntPtr ptr, 
		int smF, int wF, [System.Runtime.InteropServices.In] 
		[System.Runtime.InteropServices.Out] float[] maskF);
	[System.Runtime.InteropServices.DllImport("QAVISwin32.dll")]
	protected static extern void CGeneric1dFunction(IntPtr ptr, SpectrumMode m);
	[System.Runtime.InteropServices.DllImport("QAVISwin32.dll")]
	protected static extern void CGeneric1dCalculate(IntPtr ptr,
		[System.Runtime.InteropServices.In] 
		[System.Runtime.InteropServices.Out]float[] input, 
		[System.Runtime.InteropServices.In] 
		[System.Runtime.InteropServices.Out]float[] output,
		[System.Runtime.InteropServices.In] 
		[System.Runtime.InteropServices.Out]float[] maxMin, 
		int leftI, int rightI, int n);
	[System.Runtime.InteropServices.DllImport("QAVISwin32.dll")]
	protected static extern double CGeneric1dGetPhase(IntPtr ptr, int index);
	
	/// <summary>
	/// SetNewLength also resets interpolation, and the smoothing defaults are written to the fields
	/// directly, so nothing reaches the native side until a smoothing property is set.
	/// </summary>
	public Generic1d(int length)
	{
		SetNewLength(length);
		m_smoothingMethod = SM_TRIANGULAR;
		m_smoothingWindowS = 1;
		m_smoothingWindowF = 1;
	}

	public int MaximumIndex
	{get{return m_maxIndex;}}

	protected void SetNewLength(int length)
	{
		m_length = length;
		m_resultS = new float[length];
		m_resultF = new float[length];
		NoInterpolation();
	}

	public int SmoothingMethod
	{
		get{return m_smoothingMethod;}
		set{
			// Out-of-range methods are ignored silently; a valid one is sent to both the source
			// and spectrum smoothing.
			if((value < SM_NONE)||(value > SM_TRIANGULAR))return;
			m_smoothingMethod = value;
			SetSourceSmoothing();
			SetSpectrumSmoothing();
		}
	}

	public int SourceSmoothingWindow
	{
		get{return m_smoothingWindowS;}
		set{
			// Zero and negative windows are ignored, and even windows are raised to the next odd
			// size so there is a centre sample, e.g. 4 becomes 5.
			if(value <= 0)return;
			m_smoothingWindowS = value;
			if(m_smoothingWindowS % 2 != 1)m_smoothingWindowS++;
			SetSourceSmoothing();
		}
	}

	public int SpectrumSmoothingWindow
	{
		get{return m_smoothingWindowF;}
		set{
			if(value <= 0)return;
			m_smoothingWindowF = value;
			if(m_smoothingWindowF % 2 != 1)m_smoothingWindowF++;
			SetSpectrumSmoothing();
		}
	}

	/// <summary>
	/// Window 1 or SM_NONE selects native mode 0 without a mask.
	/// </summary>
	protected void SetSpectrumSmoothing()
	{
		if(m_smoothingWindowF == 1 || m_smoothingMethod == SM_NONE)
		{
			CGeneric1dSpectrumSmoothing(m_ptr, SM_NONE, 1, null);
			return;
		}
		if(m_smoothingMethod == SM_RECTANGULAR)
		{
			CGeneric1dSpectrumSmoothing(m_ptr, SM_RECTANGULAR, m_smoothingWindowF, null);
			return;
		}
		else
		{
			float[] mask = CalculateMask(m_smoothingWindowF);
			CGeneric1dSpectrumSmoothing(m_ptr, SM_TRIANGULAR, m_smoothingWindowF, mask);
			return;
		}
	}

	protected void SetSourceSmoothing()
	{
		if(m_smoothingWindowS == 1 || m_smoothingMethod == SM_NONE)
		{
			CGeneric1dSourceSmoothing(m_ptr, SM_NONE, 1, null);
			return;
		}
		if(m_smoothingMethod == SM_RECTANGULAR)
		{
			CGeneric1dSourceSmoothing(m_ptr, SM_RECTANGULAR, m_smoothingWindowS, null);
			return;
		}
		else
		{
			float[] mask = CalculateMask(m_smoothingWindowS);
			CGeneric1dSourceSmoothing(m_ptr, SM_TRIANGULAR, m_smoothingWindowS, mask);
			return;
		}
	}

	/// <summary>
	/// Returns null unless the method is triangular; SetSourceSmoothing and SetSpectrumSmoothing
	/// only reach here for window above 1 with the triangular method.
	/// </summary>
	private float[] CalculateMask(int window)//triangular
	{            
		if(m_smoothingMethod != SM_TRIANGULAR)return null;
		// Builds a triangle peaking at the centre and normalised to sum to 1. For window 5: half
		// 2, dT 1/3, raw weights 1/3, 2/3, 1, 2/3, 1/3, divided by 3 to give 1/9, 2/9, 1/3, 2/9,
		// 1/9.
		float[] mask = new float[window];
		int half = (window - 1) / 2;
		float dT = 1f / (half + 1f);			
		mask[half] = 1;
		for(int i = 1; i <= half; i++)
		{
			mask[half - i] = mask[half + i] = 1 - i*dT;
		}
		for(int i = 0; i < window; i++)
		{
			mask[i] /= half+1;
		}
		return mask;
	}

	public virtual float[][] Result//source or spectrum, should be reload
	{
		get{
			// A single row is wrapped in a jagged array, so overrides can return several rows
			// through the same property.
			if(m_getSource)return new float[][]{m_resultS};
			else return new float[][]{m_resultF};
		}
	}

	public void ShowPhase()
	{
		// Switches the native output to phase without touching m_decibels, so that flag may no
		// longer match what is shown.
		CGeneric1dFunction(m_ptr, SpectrumMode.Phase);
	}

	public bool SpectrumInDecibels
	{
		get{return m_decibels;}
		set{
			m_decibels = value;
			if(m_decibels)
				CGeneric1dFunction(m_ptr, SpectrumMode.LogMagnitude);
			else
				CGeneric1dFunction(m_ptr, SpectrumMode.Magnitude);	
		}
	}

	public float Maximum{get{return m_max;}}
	public float Minimum{get{return m_min;}}

	public bool IsInterpolated()
	{
		return m_interpolate;
	}

	/// <summary>
	/// Restores the full source range at one output sample per input; the reconstructed buffer is
	/// resized only if it already exists.
	/// </summary>
	public void NoInterpolation()
	{
		m_intpLeft = 0;
		m_intpRight = m_length - 1;
		m_intpN = m_length;
		m_resultF = new float[m_intpN];
		if(m_resultFR != null)m_resultFR = new float[m_intpN];
		m_interpolate = false;
	}

	public void SetInterpolationParam(int left, int right, int n)
	{
		// The first call after a reset takes left and right as source indices; later calls treat
		// them as indices in the current interpolated result and map them back to source indices.
		if(left == right)return;
		if((m_intpLeft == 0)&&
			(m_intpRight == m_length - 1)&&
			(m_intpN == m_length))
		{
			m_intpLeft = left;
			m_intpRight = right;
			m_intpN = n;
		}
		else
		{
			// Example: current window 10..20 with 101 samples gives ratio 10, so a request of
			// 30..70 maps to 13..17; spans under 3 source samples are rejected and leave the state
			// unchanged.
			double ratio = (double)(m_intpN - 1)/(m_intpRight - m_intpLeft);
			int newLeft = (int)Math.Round(left/ratio) + m_intpLeft;
			int newRight = (int)Math.Round(right/ratio) + m_intpLeft;
			if(newRight - newLeft < 3)return;
			m_intpLeft = newLeft;
			m_intpRight = newRight;
			m_intpN = n;
		}
		m_resultF = new float[m_intpN];
		if(m_resultFR != null)m_resultFR = new float[m_intpN];
		m_interpolate = true;
	}

	public int ZeroFrequencyIndex
	{
		get{
			int pos;
			// Zero frequency sits at length/2 for even lengths and length/2 + 1 for odd; the
			// result is then scaled into interpolated coordinates, e.g. length 8 with no
			// interpolation returns 4.
			if(m_length % 2 == 0)pos = m_length/2;
			else pos = m_length/2 + 1;
			double ratio = (double)m_intpN/(m_intpRight - m_intpLeft + 1);
			return (int)Math.Round((pos - m_intpLeft)*ratio);
		}
	}

	public double Period(int index)//in interpolated result...
	{
		// Maps the index back to a source position, takes its offset from the zero-frequency
		// position and returns length divided by that offset. Example: length 8, no interpolation,
		// index 6 gives offset 2 and period 4; at the zero position the double division gives
		// infinity.
		double ratio = (double)(m_intpN - 1)/(m_intpRight - m_intpLeft);
		double newIndex = index/ratio + m_intpLeft;
		double Hz;
		if(m_length % 2 == 0)Hz = newIndex - m_length/2;
		else Hz = newIndex - (m_length/2 + 1);
		return m_length/Hz;
	}

	public virtual double Phase(int index)//will be redefined
	{
		double ratio = (double)(m_intpN - 1)/(m_intpRight - m_intpLeft);
		// The mapped index is truncated, not rounded as in SetInterpolationParam.
		int newIndex = (int)(index/ratio + m_intpLeft);
		return CGeneric1dGetPhase(m_ptr, newIndex);
	}

	public int Length{get{return m_length;}}
	public IntPtr Ptr{get{return m_ptr;}}
	
	public Scaleogram NewScaleogram()
	{
		m_scaleogram = new Scaleogram(this);
		m_scaleogram.ImageHeight = 138;
		// The handler keeps m_resultFR in step with each new scaleogram calculation.
		m_scaleogram.Calculated += new EventHandler(m_scaleogram_Calculated);
		return m_scaleogram;
	}

	private void m_scaleogram_Calculated(object sender, EventArgs e)
	{
		// Only in spectrum mode with reconstruction enabled is the reconstructed signal run
		// through the native calculation over the current interpolation window; the returned max
		// and min are discarded.
		if(!m_getSource)
		{
			if(m_scaleogram.ReconstructionEnabled)
			{
				if(m_resultFR == null)m_resultFR = new float[m_intpN];
				float[] maxMin = new float[2];
				CGeneric1dCalculate(m_ptr, m_scaleogram.ReconstructedSignal, m_resultFR, maxMin,
					m_intpLeft, m_intpRight, m_intpN);
			}
		}
	}

	public float[] ReconstructedSpectrum
	{
		get{return m_resultFR;}
	}

	public Scaleogram GetScaleogram()
	{
		return m_scaleogram;
	}

	public void CloseScaleogram()
	{
		m_scaleogram = null;
	}

	public void SaveCorrResult(Correlation1d corr)
	{
		SaveAnything(corr.Result, corr.ResultRec, true);
	}

	public void SaveResult()
	{
		float[] rec = null;
		// In source mode the scaleogram's reconstructed signal is saved with the result; in
		// spectrum mode the reconstructed spectrum is saved instead.
		if(m_scaleogram != null)rec = m_scaleogram.ReconstructedSignal;
		if(m_getSource)
		{
			SaveAnything(m_resultS, rec, false);
		}
		else
		{
			SaveAnything(m_resultF, m_resultFR, false);
		}
	}

	/// <summary>
	/// Empty hook; subclasses supply the actual saving.
	/// </summary>
	protected virtual void SaveAnything(float[] res, float[] rec, bool corr)
	{
	}

	public bool CalculateStats
	{
		get{return m_calcStats;}
		set{
			m_calcStats = value;
			// Enabling allocates a buffer sized by StatisticsForm.StatisticsCount, and disabling
			// drops it, so Statistics is null while off.
			if(value)
			{
				m_stats = new float[StatisticsForm.StatisticsCount];
			}
			else
			{
				m_stats = null;
			}
		}
	}

	public float[] Statistics{get{return m_stats;}}

	public virtual bool CalculateHistogram
	{
		get{return m_calcHist;}
		set{
			m_calcHist = value;
			if(value)
			{
				// Enabling allocates a fresh 256-bin histogram, and disabling drops it, so
				// Histogram is null while off.
				m_hist = new int[256];
			}
			else
			{
				m_hist = null;
			}
		}
	}

	public int[] Histogram{get{return m_hist;}}

	public enum SpectrumMode
	{Magnitude, LogMagnitude, SquareMagnitude, Phase}
}

}
