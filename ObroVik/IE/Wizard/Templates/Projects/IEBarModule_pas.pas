namespace $RootNamespace$;

interface

uses
  System.Runtime.InteropServices;

type
  /// <summary>
  /// The explorer bar that the add-on shows in Internet Explorer.
  /// </summary>
  [ComVisible(true), Guid('$ClassGuid$')]
  IEBarModule = public class(ObroVik.IE.ADXIEBar)
  public
    constructor;
  end;

implementation

constructor IEBarModule;
begin
end;

end.
