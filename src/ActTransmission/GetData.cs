namespace ActTransmission
{
    /// <summary>
    /// GETで送るキーと値の組
    /// </summary>
    public class GetData
    {
        public string key;
        public string value;

        public GetData(string key, string value)
        {
            this.key = key;
            this.value = value;
        }

        public GetData(string key, int value)
        {
            this.key = key;
            this.value = value.ToString();
        }
    }
}
