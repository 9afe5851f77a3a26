namespace $RootNamespace$;

interface

uses
  System.Runtime.InteropServices;

type
  /// <summary>
  /// A toolbar that the add-on shows in Internet Explorer.
  /// </summary>
  [ComVisible(true), Guid('$ClassGuid$')]
  $ClassName$ = public class(ObroVik.IE.ADXIEToolBar)
  public
    constructor;
  end;

implementation

constructor $ClassName$;
begin
end;

end.
