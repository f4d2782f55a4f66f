namespace Solmenix
{
    /// <summary>
    /// The camera a CameraPreview opens; the value is the Android camera id.
    /// </summary>
    public enum CameraOptions
    {
        Rear = 0,
        Front = 1
    }
}
