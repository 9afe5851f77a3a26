namespace $RootNamespace$;

interface

uses
  System.Runtime.InteropServices;

type
  /// <summary>
  /// Internet Explorer loads the add-on module once for each browser window.
  /// </summary>
  [ComVisible(true), Guid('$ClassGuid$')]
  IEModule = public class(ObroVik.IE.ADXIEModule)
  public
    constructor;
  end;

implementation

constructor IEModule;
begin
end;

end.
