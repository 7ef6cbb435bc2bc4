namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// 필터들의 인터페이스
	/// </summary>
   public interface IVsFilter{
      /// <summary>
      /// 필터를 적용한다.
      /// </summary>
      /// <param name="src">원본이미지</param>
      /// <param name="dest">적용된 이미지</param>
      /// <param name="roi">필터를 적용할 범위</param>
      /// <param name="parameter">필터를 적용하기 위해 필요한 정보</param>
      void Do(IJaldanixImage src, IJaldanixImage dest, IRoi roi, IVsFilterParameters parameter);

      /// <summary>
      /// parallelProc lets the native library split the work across threads.
      /// </summary>
      void Do(IJaldanixImage src, IJaldanixImage dest, IRoi roi, IVsFilterParameters parameter, bool parallelProc);

   }
}
