namespace WhiteBoard.View.Dialog
{
    /// <summary>
    /// Recorder.exe の状態(GET_STATUS の応答、UInt32)
    /// </summary>
    internal enum RecorderState : uint
    {
        /// <summary>
        /// 不明(録画していない)
        /// </summary>
        RecorderState_Unknown = 0,

        /// <summary>
        /// 一時停止中
        /// </summary>
        RecorderState_Paused = 1,
    }

    /// <summary>
    /// 録画ファイル形式(INITIALIZE の引数、1バイト)
    /// </summary>
    internal enum FormatType : byte
    {
        /// <summary>
        /// AVI
        /// </summary>
        Avi = 0,

        /// <summary>
        /// WMV
        /// </summary>
        Wmv = 1,
    }

    /// <summary>
    /// 録画範囲を出力解像度に合わせる方法(SET_OUTPUTINFO の引数、UInt16)
    /// </summary>
    internal enum StretchType : ushort
    {
        /// <summary>
        /// 縦横比を無視して出力解像度いっぱいに拡縮する
        /// </summary>
        Fill = 0,

        /// <summary>
        /// 縦横比を保って出力解像度に収める
        /// </summary>
        Uniform = 1,
    }
}
