namespace RocketSketch.Data
{
    /// <summary>
    /// A source of motors, such as one motor file; MotorDatabase keeps one provider per file.
    /// </summary>
    public interface MotorProvider
    {
        Motor[] Motors { get; }

        string Name { get; }

        void Destroy();

        bool OpenFile(string filename);
    }
}
