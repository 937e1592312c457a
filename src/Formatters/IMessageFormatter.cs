using ContractFormats;

namespace Formatters
{
    internal interface IMessageFormatter
    {
        FormatStyle ContractFormatStyle { get; }
    }
}
