namespace OfficeToolPlus.Functions
{
    public enum HashType
    {
        SHA256,

        SHA384,

        SHA512
    }
}
