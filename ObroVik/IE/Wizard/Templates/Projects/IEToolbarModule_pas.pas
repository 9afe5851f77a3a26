namespace $RootNamespace$;

interface

uses
  System.Runtime.InteropServices;

type
  /// <summary>
  /// The toolbar that the add-on shows in Internet Explorer.
  /// </summary>
  [ComVisible(true), Guid('$ClassGuid$')]
  IEToolbarModule = public class(ObroVik.IE.ADXIEToolBar)
  public
    constructor;
  end;

implementation

constructor IEToolbarModule;
begin
end;

end.
