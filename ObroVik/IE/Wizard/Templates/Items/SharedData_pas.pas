namespace $RootNamespace$;

interface

uses
  System.Runtime.InteropServices;

type
  /// <summary>
  /// Data that the instances of the add-on share.
  /// </summary>
  [ComVisible(true)]
  $ClassName$ = public class(ObroVik.IE.ADXIESharedMemory)
  public
    constructor;
  end;

implementation

constructor $ClassName$;
begin
end;

end.
