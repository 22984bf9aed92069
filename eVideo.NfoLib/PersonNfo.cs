/*
 * Person NFO with just a Name, built on Operation directly; parsing and saving both throw
 * NotSupportedException.
 */
using eVideo.NfoLib.Models.Abstract;

namespace eVideo.NfoLib;

public class PersonNfo : Operation
{
    public string? Name { get; set; }

    public override bool ParseNfo(string path)
    {
        throw new NotSupportedException();
    }

    public override bool SaveNfo(string path)
    {
        throw new NotSupportedException();
    }
}
