using System;
using System.IO;

namespace QAVIS
{
	/// <summary>
	/// Writes elapsed milliseconds per Start/End pair to a file and a running mean on Close.
	/// </summary>
	class Clocker
	{
		StreamWriter writer;

		double marker;
		int count;
		double average;
		bool opened;
		/// <summary>
		/// If the file cannot be opened the error is swallowed and writer stays null; End, Flush and
		/// Close then write nothing.
		/// </summary>
		public Clocker(string fileName)
		{
			try
			{
				writer = new StreamWriter(fileName);
				average = 0.0;
				count = 0;
				opened = true;
				marker = DateTime.Now.Ticks/10000.0;
			}catch
			{
			}
		}
		public void Start()
		{
			marker = DateTime.Now.Ticks/10000.0;
		}
		public void End(string text)
		{
			double last = DateTime.Now.Ticks/10000.0 - marker;
			// Incremental mean: after 10, then 20 ms, average is (10*1+20)/2 = 15.
			average = (average * count + last)/(count+1);
			count++;
			if(opened)writer.WriteLine(text + " : " + Convert.ToString(last));
		}
		public void Flush()
		{
			if(opened)writer.Flush();
		}
		public void Close()
		{
			if(!opened)return;
			writer.WriteLine("mean = " + average.ToString());
			try
			{
				writer.Close();
			}catch
			{
			}
			opened = false;
		}
		/// <summary>
		/// Closes the writer only when Close has not already run. Its stream may have been
		/// finalized first, so an error is dropped rather than thrown on the finalizer thread.
		/// </summary>
		~Clocker()
		{
			try
			{
				if(opened)writer.Close();
			}catch
			{
			}
		}
	}
	
}
