using System;
using System.Runtime.InteropServices;

namespace EvneNo
{
  /// <summary>
  /// Класс для вызова неуправляемых функций библиотеки ввода/вывода данных
  /// </summary>
  class DataFile
  {
    /// <summary>
    /// Загрузка хедера данных в DataFileHeader
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="header"></param>
    /// <returns></returns>
    [DllImport("EvneNoLib.dll", EntryPoint = "LoadFileHeader", CallingConvention = CallingConvention.Cdecl)]
    public static extern int LoadFileHeader(
      [MarshalAs(UnmanagedType.LPWStr)]string fileName,
      ref DataFileHeader header);

    /// <summary>
    /// Открытие файла
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="narrowFileName"></param>
    /// <param name="dfh"></param>
    /// <returns></returns>
    [DllImport("EvneNoLib.dll", EntryPoint = "OpenDataFile", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr OpenDataFile(
      [MarshalAs(UnmanagedType.LPWStr)]string fileName,
      [MarshalAs(UnmanagedType.LPStr)]string narrowFileName,
      ref DataFileHeader dfh);

    /// <summary>
    /// Закрытие файла
    /// </summary>
    /// <param name="dataFile"></param>
    [DllImport("EvneNoLib.dll", EntryPoint = "CloseDataFile", CallingConvention = CallingConvention.Cdecl)]
    public static extern void CloseDataFile(IntPtr dataFile);

    /// <summary>
    /// Загрузка растровых точек
    /// </summary>
    /// <param name="dataFile"></param>
    /// <param name="chan"></param>
    /// <param name="left">Левая граница номера точки</param>
    /// <param name="right">Правая граница номера точки</param>
    /// <param name="n">Число входных точек</param>
    /// <returns></returns>
    [DllImport("EvneNoLib.dll", EntryPoint = "GetPoints", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool GetPoints(
      IntPtr dataFile,
      int chan,
      bool corr,
      bool rec,
      int left,
      int right,
      int n,
      [In, Out]float[] bufferMax, 
      [In, Out]float[] bufferMin,
      [In, Out]float[] stats,
      int maskId);

    /// <summary>
    /// Получение минимума, максимума
    /// </summary>
    /// <returns></returns>
    [DllImport("EvneNoLib.dll", EntryPoint = "GetLimits", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool GetLimits(
      IntPtr dataFile,
      int chan, 
      bool corr,
      bool rec,
      ref float max, 
      ref float min,
      ref int maxi);


    [DllImport("EvneNoLib.dll", EntryPoint="GetMaskPoints", CallingConvention=CallingConvention.Cdecl)]
    public static extern void GetMaskPoints(
      IntPtr dataFile,
      int chan,
      int left,
      int right,
      int n,
      [In, Out]float[] buffer);

    /// <summary>
    /// Вычисление спектральной функции
    /// </summary>
    /// <param name="dataFile">Указатель на структуру DataFile</param>
    /// <param name="chan">Номер канала</param>
    /// <param name="left">Левая граница фрагмента</param>
    /// <param name="right">Правая граница фрагмента</param>
    /// <param name="p">Параметры вычисления</param>
    /// <returns>Число точекHalfN или BR_CANCEL в случае отмены операции</returns>
    [DllImport("EvneNoLib.dll", EntryPoint = "CalculateSpectrum", CallingConvention = CallingConvention.Cdecl)]
    public static extern int CalculateSpectrum(IntPtr dataFile,
      int chan,
      bool rec,
      int left,
      int right,
      ref PeriodogramParam p);

    /// <summary>
    /// The buffers are passed as [In, Out] and must be allocated by the caller with room for at
    /// least n points.
    /// </summary>
    [DllImport("EvneNoLib.dll", EntryPoint = "GetSpectrumPoints", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool GetSpectrumPoints(IntPtr dataFile,
      int chan, 
      bool rec, 
      int left, 
      int right,
      int n,
      [In, Out]float[] buffer1,
      [In, Out]float[] buffer2,
      [In, Out]float[] averages,
      ref PeriodogramParam pp,
      ref SpectrumDisplayParam dp);


    [DllImport("EvneNoLib.dll", EntryPoint = "Reconstruct", CallingConvention = CallingConvention.Cdecl)]
    public static extern void Reconstruct(IntPtr dataFile, 
      int chan, 
      int left, 
      int right, 
      float s1,
      float s2);


    /// <summary>
    /// With n equal to 0 and null arrays, no channels are combined. NewMaskChannel uses this form
    /// to create an empty mask channel.
    /// </summary>
    [DllImport("EvneNoLib.dll", EntryPoint = "NewChannel", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NewChannel(IntPtr df, int n, [In, Out]int[] ids, [In, Out]float[] alpha, [In, Out]int[] tau, float d);


    /// <summary>
    /// Фильтры окна фильтрации: каждый делает из всей записи канала chan новый канал файла и
    /// возвращает его номер, или -1, если канала нет
    /// </summary>
    [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int RemoveTrend(IntPtr df, int chan, int degree, bool extract);

    /// <param name="count">Число замененных отсчетов</param>
    [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int RemoveSpikes(IntPtr df, int chan, float threshold, InterpolationType interpolation, ref int count);

    /// <param name="count">Число удаленных ступенек</param>
    [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int RemoveSteps(IntPtr df, int chan, float height, ref int count);

    [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int FrequencyFilter(IntPtr df, int chan, ref MonteCarloSimulations.FFParam p);

    [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int WaveletFilter(IntPtr df, int chan, ref MonteCarloSimulations.WaveletFilterParam p);

    [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int Quantize(IntPtr df, int chan, double step, bool noise);


    /// <summary>
    /// speedChan and dirChan are read together over the same range. maskChanId selects a mask
    /// channel and is passed straight to the native call.
    /// </summary>
    [DllImport("EvneNoLib.dll", EntryPoint = "GetSpeedDirectionPoints", CallingConvention = CallingConvention.Cdecl)]
    public static extern void GetSpeedDirectionPoints(
      IntPtr dataFile,
      int speedChan, 
      int dirChan, 
      int left, 
      int right, 
      int n, 
      [In, Out]float[] speedBuffer,
      [In, Out]float[] dirBuffer,
      bool findAverages,
      bool degrees,
      int maskChanId);

    /// <summary>
    /// Получение минимума, максимума для открытого файла
    /// </summary>
    public static bool GetLimits(int chan, ref float max, ref float min, ref int maxi)
    {
      // This overload reads limits for the raw signal only, so both corr and rec are false.
      return GetLimits(ChannelList.m_dataFile, chan, false, false, ref max, ref min, ref maxi);
    }

    /// <summary>
    /// Загрузка точек канала открытого файла
    /// </summary>
    public static bool GetPoints(int chan, int left, int right, int n, [In, Out]float[] bufferMax, [In, Out]float[] bufferMin, int maskId = -1)
    {
      // All wrappers act on the file opened in ChannelList.m_dataFile, so they need a file to be
      // open. Passing null for stats here means the native call receives no statistics buffer.
      return GetPoints(ChannelList.m_dataFile, chan, false, false, left, right, n, bufferMax, bufferMin, null, maskId);
    }

    /// <summary>
    /// Загрузка восстановленных точек канала
    /// </summary>
    public static bool GetPointsRec(int chan, int left, int right, int n, [In, Out]float[] bufferMax, [In, Out]float[] bufferMin)
    {
      // rec set to true reads the reconstructed version of the channel rather than the raw data.
      return GetPoints(ChannelList.m_dataFile, chan, false, true, left, right, n, bufferMax, bufferMin, null, -1);
    }

    /// <summary>
    /// Загрузка точек корреляционной функции канала
    /// </summary>
    public static bool GetCorrelationPoints(int chan, int left, int right, int n, [In, Out]float[] bufferMax, [In, Out]float[] bufferMin)
    {
      // corr set to true returns correlation function points instead of the signal.
      return GetPoints(ChannelList.m_dataFile, chan, true, false, left, right, n, bufferMax, bufferMin, null, -1);
    }

    /// <summary>
    /// Загрузка точек корреляционной функции восстановленного канала
    /// </summary>
    public static bool GetCorrelationPointsRec(int chan, int left, int right, int n, [In, Out]float[] bufferMax, [In, Out]float[] bufferMin)
    {
      return GetPoints(ChannelList.m_dataFile, chan, true, true, left, right, n, bufferMax, bufferMin, null, -1);
    }

    /// <summary>
    /// Загрузка точек канала-маски
    /// </summary>
    public static void GetMaskPoints(int maskChan, int left, int right, int n, [In, Out]float[] buffer)
    {
      GetMaskPoints(ChannelList.m_dataFile, maskChan, left, right, n, buffer);
    }

    /// <summary>
    /// Загрузка точек спектра
    /// </summary>
    public static bool GetSpectrumPoints(int chan, bool rec, int left, int right, int n, [In, Out]float[] buffer1, [In, Out]float[] buffer2, [In, Out]float[] averages, ref PeriodogramParam pp, ref SpectrumDisplayParam dp)
    {
      return GetSpectrumPoints(ChannelList.m_dataFile, chan, rec, left, right, n, buffer1, buffer2, averages, ref pp, ref dp);
    }

    /// <summary>
    /// Вычисление спектральной функции для открытого файла
    /// </summary>
    public static int CalculateSpectrum(int chan, bool rec, int left, int right, ref PeriodogramParam p)
    {
      // The return value is the half-length of the spectrum, or the cancellation code when the
      // operation is cancelled.
      return CalculateSpectrum(ChannelList.m_dataFile, chan, rec, left, right, ref p);
    }

    /// <summary>
    /// Восстановление фрагмента канала
    /// </summary>
    public static void Reconstruct(int chan, int left, int right, float s1, float s2)
    {
      // Reconstruction changes the stored channel data in the native file over the range from left
      // to right. Afterwards the rec flag reads it back.
      Reconstruct(ChannelList.m_dataFile, chan, left, right, s1, s2);
    }

    /// <summary>
    /// Создание нового канала-маски
    /// </summary>
    /// <param name="newName">Имя нового канала</param>
    /// <returns>Новый канал или null, если канал не создан</returns>
    public static Channel NewMaskChannel(string newName)
    {
      // d equal to 0 and the null arrays match the n equal to 0 form above.
      int id = NewChannel(ChannelList.m_dataFile, 0, null, null, null, 0f);
      // Only a positive id counts as success. Zero or a negative value returns null.
      if (id > 0)
        return new Channel(newName, id, ChannelList.Current, null, true);
      return null;
    }
  }
}
