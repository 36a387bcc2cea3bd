/*
 * Data class for one timestamped measurement result, holding session and channel keys and links to
 * related Session, MeasChannel, VoltHarms and AmpHarms objects.
 */
namespace PowerStudio
{
    using System;
    
public class MeasResult
{

    public MeasResult()
    {

        // StdResults is non-null on every new instance.
        this.StdResults = new ctStdResults();

    }


    public long Id { get; set; }

    public System.DateTime Taken { get; set; }

    public long SessionId { get; set; }

    public long MeasChannelId { get; set; }

    public ctStdResults StdResults { get; set; }



    public virtual Session Session { get; set; }

    public virtual MeasChannel MeasChannel { get; set; }

    public virtual VoltHarms VoltHarms { get; set; }

    public virtual AmpHarms AmpHarms { get; set; }

}

}
