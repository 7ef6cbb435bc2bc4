namespace eTiling.XD {
  /// <summary>
  /// デリゲート定義.
  /// </summary>
  public delegate void ImageSourceListEventhandler( object sender, ImageSourceListEventArgs e );

  /// <summary>
  /// デリゲート定義.
  /// </summary>
  public delegate void LocationChangeEnventHandler( object sender, LocationChangeEventArgs e );
}
